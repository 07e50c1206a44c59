<?xml version="1.0" encoding="utf-8"?>
<!-- Print form of a repository message (trade, amendment, correction, registration, report):
     each element of the message is a labelled row, nested by depth (level0..level9). The message
     kinds are all printed alike, so this one file is embedded under every name
     GenerateHtml.GetXsltFileName gives for a message (see the csproj). Its templates other than "/"
     are also what the reply forms (response.xsl) print the wrapped message with. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:fpml="http://www.fpml.org/FpML-5/recordkeeping"
                xmlns:rtsrep="http://www.fpml.ru/repository"
                exclude-result-prefixes="fpml rtsrep">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:param name="path"/>

  <xsl:template match="/">
    <xsl:variable name="message" select="rtsrep:signedDocument/rtsrep:document/*[1]"/>
    <html>
      <head>
        <title><xsl:value-of select="local-name($message)"/></title>
      </head>
      <body>
        <div class="pageheader">
          <xsl:value-of select="concat(local-name($message), ' ', $message/fpml:header/fpml:messageId)"/>
        </div>
        <div class="maindiv">
          <xsl:apply-templates select="$message"/>
        </div>
      </body>
    </html>
  </xsl:template>

  <!-- An element: a group of rows when it has child elements, else one row with its value. -->
  <xsl:template match="*">
    <xsl:variable name="depth" select="count(ancestor::*) - count(ancestor::rtsrep:document[1]/ancestor-or-self::*)"/>
    <xsl:variable name="level" select="concat('level', $depth - ($depth - 9) * ($depth &gt; 9))"/>
    <xsl:choose>
      <xsl:when test="*">
        <div class="group {$level}">
          <div class="labeldiv"><xsl:value-of select="local-name()"/><xsl:apply-templates select="@*"/></div>
          <xsl:apply-templates select="*"/>
        </div>
      </xsl:when>
      <xsl:otherwise>
        <div class="{$level}">
          <span class="labeldiv"><xsl:value-of select="local-name()"/><xsl:apply-templates select="@*"/></span>
          <span class="input"><xsl:value-of select="."/></span>
        </div>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="@*">
    <xsl:value-of select="concat(' [', local-name(), ': ', ., ']')"/>
  </xsl:template>
</xsl:stylesheet>
