<?xml version="1.0" encoding="utf-8"?>
<!-- Margin call messages: per message its headline, text lines and signature, each message marked as a warning. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>

  <xsl:template match="/messages">
    <html>
      <head/>
      <body>
        <xsl:for-each select="message">
          <div class="message" style="border-left: 4px solid #c00000; padding-left: 6px;">
            <xsl:apply-templates select="*"/>
            <div class="received"><xsl:value-of select="@ReceivedTime"/></div>
          </div>
          <xsl:if test="position() != last()"><hr/></xsl:if>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="headline"><h3 class="headline" style="color: #c00000;"><xsl:value-of select="."/></h3></xsl:template>
  <xsl:template match="timeline"><div class="timeline"><xsl:value-of select="."/></div></xsl:template>
  <xsl:template match="line"><div class="line"><xsl:value-of select="."/></div></xsl:template>
  <xsl:template match="signature"><div class="signature"><xsl:value-of select="."/></div></xsl:template>
</xsl:stylesheet>
