/*
 * Stand-in for the few user32 and kernel32 clipboard functions that
 * HtmlClipboardStatementRetrieval calls, for Mono on Linux, where those Windows libraries do not
 * exist. It is built twice, as libuser32.so and libkernel32.so, beside the assemblies, where Mono
 * finds them. It reads the HTML on the desktop's clipboard (the text/html target, through xclip)
 * and hands it on as Windows' "HTML Format" does: a header of offsets, then the HTML with the
 * copied part between <!--StartFragment--> and <!--EndFragment-->.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define HTML_FORMAT 0xC0DE

typedef struct
{
    unsigned size;
    char data[];
} clipboard_block;

static clipboard_block *block;

int OpenClipboard(void *owner)
{
    (void)owner;
    return 1;
}

unsigned RegisterClipboardFormatA(const char *name)
{
    return strcmp(name, "HTML Format") == 0 ? HTML_FORMAT : 0;
}

static char *read_clipboard_html(size_t *length)
{
    FILE *xclip = popen("xclip -selection clipboard -o -t text/html 2>/dev/null", "r");
    char *html = NULL;
    size_t capacity = 0, n;
    *length = 0;
    if (xclip == NULL)
        return NULL;
    do
    {
        if (*length + 4096 > capacity)
            html = realloc(html, capacity += 65536);
        n = fread(html + *length, 1, 4096, xclip);
        *length += n;
    } while (n > 0);
    pclose(xclip);
    return html;
}

void *GetClipboardData(unsigned format)
{
    static const char header[] =
        "Version:0.9\r\nStartHTML:%010u\r\nEndHTML:%010u\r\nStartFragment:%010u\r\nEndFragment:%010u\r\n";
    static const char before[] = "<html><body>\r\n<!--StartFragment-->";
    static const char after[] = "<!--EndFragment-->\r\n</body></html>";
    size_t length;
    char *html;
    unsigned start_html, start_fragment, end_fragment, end_html;

    if (format != HTML_FORMAT || (html = read_clipboard_html(&length)) == NULL)
        return NULL;
    start_html = (unsigned)snprintf(NULL, 0, header, 0u, 0u, 0u, 0u);
    start_fragment = start_html + sizeof before - 1;
    end_fragment = start_fragment + (unsigned)length;
    end_html = end_fragment + sizeof after - 1;

    free(block);
    block = malloc(sizeof *block + end_html + 1);
    block->size = end_html;
    sprintf(block->data, header, start_html, end_html, start_fragment, end_fragment);
    memcpy(block->data + start_html, before, sizeof before - 1);
    memcpy(block->data + start_fragment, html, length);
    memcpy(block->data + end_fragment, after, sizeof after);
    free(html);
    return block;
}

void *GlobalLock(void *memory)
{
    return memory == NULL ? NULL : ((clipboard_block *)memory)->data;
}

unsigned GlobalSize(void *memory)
{
    return memory == NULL ? 0 : ((clipboard_block *)memory)->size;
}

void *GlobalUnlock(void *memory)
{
    (void)memory;
    return NULL;
}

int CloseClipboard(void)
{
    free(block);
    block = NULL;
    return 1;
}
