<?xml version="1.0" encoding="utf-8"?>
<!-- Print form of a repository reply (acknowledgement, notification, exception, retraction): the
     reply's own elements as labelled rows; a signed message it wraps (originalMessage,
     counterpartyMessage) is printed in the default mode, whose templates GenerateHtml.Html
     appends from the wrapped message's own form (message.xsl) for acknowledgements and
     notifications. The low-priority template below prints a wrapped message when no form was
     appended. Embedded under every reply name GenerateHtml.GetXsltFileName gives (see the csproj). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:fpml="http://www.fpml.org/FpML-5/recordkeeping"
                xmlns:rtsrep="http://www.fpml.ru/repository"
                exclude-result-prefixes="fpml rtsrep">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:param name="path"/>

  <xsl:template match="/">
    <xsl:variable name="reply" select="rtsrep:signedDocument/rtsrep:document/*[1]"/>
    <html>
      <head>
        <title><xsl:value-of select="local-name($reply)"/></title>
      </head>
      <body>
        <div class="pageheader">
          <xsl:value-of select="concat(local-name($reply), ' ', $reply/fpml:header/fpml:messageId)"/>
        </div>
        <div class="maindiv">
          <xsl:apply-templates select="$reply/*" mode="reply"/>
        </div>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="*[rtsrep:signedDocument]" mode="reply" priority="1">
    <div class="group level1">
      <div class="labeldiv"><xsl:value-of select="local-name()"/></div>
      <xsl:apply-templates select="rtsrep:signedDocument/rtsrep:document/*[1]"/>
    </div>
  </xsl:template>

  <xsl:template match="*[*]" mode="reply">
    <div class="group level{count(ancestor::*) - count(ancestor::rtsrep:document[1]/ancestor-or-self::*)}">
      <div class="labeldiv"><xsl:value-of select="local-name()"/></div>
      <xsl:apply-templates select="*" mode="reply"/>
    </div>
  </xsl:template>

  <xsl:template match="*" mode="reply">
    <div class="level{count(ancestor::*) - count(ancestor::rtsrep:document[1]/ancestor-or-self::*)}">
      <span class="labeldiv"><xsl:value-of select="local-name()"/></span>
      <span class="input"><xsl:value-of select="."/></span>
    </div>
  </xsl:template>

  <xsl:template match="*" priority="-1">
    <xsl:apply-templates select="." mode="reply"/>
  </xsl:template>
</xsl:stylesheet>
