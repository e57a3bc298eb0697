<?xml version="1.0" encoding="utf-8"?>
<!-- Trade confirmations: per message its headline, time line and text lines; "dir" sets the text direction. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:param name="dir" select="'ltr'"/>

  <xsl:template match="/messages">
    <html>
      <head/>
      <body dir="{$dir}">
        <xsl:for-each select="message">
          <div class="message">
            <xsl:apply-templates select="*"/>
            <div class="received"><xsl:value-of select="@ReceivedTime"/></div>
          </div>
          <xsl:if test="position() != last()"><hr/></xsl:if>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="headline"><h4 class="headline"><xsl:value-of select="."/></h4></xsl:template>
  <xsl:template match="timeline"><div class="timeline"><xsl:value-of select="."/></div></xsl:template>
  <xsl:template match="line"><div class="line"><xsl:value-of select="."/></div></xsl:template>
</xsl:stylesheet>
