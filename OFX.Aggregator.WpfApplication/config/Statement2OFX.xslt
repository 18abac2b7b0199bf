<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns a Statement, as XmlSerializer writes it, into an OFX 2.1.1 file: a bank statement, or a
  credit card statement when the account type is CreditCard.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" encoding="utf-8" indent="yes" standalone="no" />

  <!-- OFX dates are YYYYMMDDHHMMSS: the serializer writes 2026-12-01T00:00:00 and more. -->
  <xsl:template name="ofx-date">
    <xsl:param name="date" />
    <xsl:value-of select="translate(substring($date, 1, 19), '-:T', '')" />
  </xsl:template>

  <xsl:template match="/Statement">
    <xsl:processing-instruction name="OFX">OFXHEADER="200" VERSION="211" SECURITY="NONE" OLDFILEUID="NONE" NEWFILEUID="NONE"</xsl:processing-instruction>
    <OFX>
      <SIGNONMSGSRSV1>
        <SONRS>
          <STATUS><CODE>0</CODE><SEVERITY>INFO</SEVERITY></STATUS>
          <DTSERVER><xsl:call-template name="ofx-date"><xsl:with-param name="date" select="Date" /></xsl:call-template></DTSERVER>
          <LANGUAGE>POR</LANGUAGE>
        </SONRS>
      </SIGNONMSGSRSV1>
      <xsl:choose>
        <xsl:when test="Account/Type = 'CreditCard'">
          <CREDITCARDMSGSRSV1>
            <CCSTMTTRNRS>
              <TRNUID>1</TRNUID>
              <STATUS><CODE>0</CODE><SEVERITY>INFO</SEVERITY></STATUS>
              <CCSTMTRS>
                <CURDEF><xsl:value-of select="Currency" /></CURDEF>
                <CCACCTFROM><ACCTID><xsl:value-of select="Account/Number" /></ACCTID></CCACCTFROM>
                <xsl:call-template name="statement-body" />
              </CCSTMTRS>
            </CCSTMTTRNRS>
          </CREDITCARDMSGSRSV1>
        </xsl:when>
        <xsl:otherwise>
          <BANKMSGSRSV1>
            <STMTTRNRS>
              <TRNUID>1</TRNUID>
              <STATUS><CODE>0</CODE><SEVERITY>INFO</SEVERITY></STATUS>
              <STMTRS>
                <CURDEF><xsl:value-of select="Currency" /></CURDEF>
                <BANKACCTFROM>
                  <BANKID><xsl:value-of select="Account/BankId" /></BANKID>
                  <ACCTID><xsl:value-of select="Account/Number" /></ACCTID>
                  <ACCTTYPE>
                    <xsl:choose>
                      <xsl:when test="Account/Type = 'Savings'">SAVINGS</xsl:when>
                      <xsl:when test="Account/Type = 'CreditLine'">CREDITLINE</xsl:when>
                      <xsl:otherwise>CHECKING</xsl:otherwise>
                    </xsl:choose>
                  </ACCTTYPE>
                </BANKACCTFROM>
                <xsl:call-template name="statement-body" />
              </STMTRS>
            </STMTTRNRS>
          </BANKMSGSRSV1>
        </xsl:otherwise>
      </xsl:choose>
    </OFX>
  </xsl:template>

  <xsl:template name="statement-body">
    <BANKTRANLIST>
      <DTSTART><xsl:call-template name="ofx-date"><xsl:with-param name="date" select="DateStart" /></xsl:call-template></DTSTART>
      <DTEND><xsl:call-template name="ofx-date"><xsl:with-param name="date" select="DateEnd" /></xsl:call-template></DTEND>
      <xsl:apply-templates select="PaymentOriginators/PaymentOriginator/StatementLines/StatementLine" />
    </BANKTRANLIST>
    <LEDGERBAL>
      <BALAMT><xsl:value-of select="Account/Balance" /></BALAMT>
      <DTASOF><xsl:call-template name="ofx-date"><xsl:with-param name="date" select="Date" /></xsl:call-template></DTASOF>
    </LEDGERBAL>
  </xsl:template>

  <xsl:template match="StatementLine">
    <STMTTRN>
      <TRNTYPE>
        <xsl:choose>
          <xsl:when test="TransactionType = 'Credit'">CREDIT</xsl:when>
          <xsl:when test="TransactionType = 'POS'">POS</xsl:when>
          <xsl:when test="TransactionType = 'Payment'">PAYMENT</xsl:when>
          <xsl:when test="TransactionType = 'ServiceCharge'">SRVCHG</xsl:when>
          <xsl:when test="TransactionType = 'Fee'">FEE</xsl:when>
          <xsl:when test="TransactionType = 'DirectDeposit'">DIRECTDEP</xsl:when>
          <xsl:when test="TransactionType = 'Transfer'">XFER</xsl:when>
          <xsl:otherwise>DEBIT</xsl:otherwise>
        </xsl:choose>
      </TRNTYPE>
      <DTPOSTED><xsl:call-template name="ofx-date"><xsl:with-param name="date" select="DatePosted" /></xsl:call-template></DTPOSTED>
      <DTUSER><xsl:call-template name="ofx-date"><xsl:with-param name="date" select="DateValue" /></xsl:call-template></DTUSER>
      <TRNAMT><xsl:value-of select="Amount" /></TRNAMT>
      <FITID><xsl:value-of select="TransactionId" /></FITID>
      <xsl:if test="string(CheckNumber)"><CHECKNUM><xsl:value-of select="CheckNumber" /></CHECKNUM></xsl:if>
      <xsl:if test="SIC and SIC != 0"><SIC><xsl:value-of select="SIC" /></SIC></xsl:if>
      <NAME><xsl:value-of select="substring(Description, 1, 32)" /></NAME>
      <xsl:if test="string(Memo)"><MEMO><xsl:value-of select="Memo" /></MEMO></xsl:if>
    </STMTTRN>
  </xsl:template>
</xsl:stylesheet>
