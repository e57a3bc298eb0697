<?xml version="1.0" encoding="utf-8"?>
<!-- Triggered price alerts (AlertConfirmationForm): per alert its instrument, condition, the value that
     triggered it, the time and the comment, with an order button for a tradable instrument. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>

  <xsl:param name="dir"/>
  <xsl:param name="PriceAlertCaption"/>
  <xsl:param name="InstrumentCaption"/>
  <xsl:param name="ConditionCaption"/>
  <xsl:param name="ActualCaption"/>
  <xsl:param name="TimeDateCaption"/>
  <xsl:param name="CommentCaption"/>
  <xsl:param name="BuySellCaption"/>

  <xsl:template match="/messages">
    <html>
      <xsl:if test="$dir"><xsl:attribute name="dir"><xsl:value-of select="$dir"/></xsl:attribute></xsl:if>
      <head/>
      <body>
        <xsl:for-each select="message">
          <h4 class="headline"><xsl:value-of select="$PriceAlertCaption"/></h4>
          <table>
            <tr>
              <td class="label"><xsl:value-of select="$InstrumentCaption"/></td>
              <td><img src="{symbolImagePath}"/>&#160;<b><xsl:value-of select="symbol"/></b>&#160;<xsl:value-of select="symbolDescription"/></td>
            </tr>
            <tr>
              <td class="label"><xsl:value-of select="$ConditionCaption"/></td>
              <td><xsl:value-of select="conditionString"/></td>
            </tr>
            <xsl:if test="triggeredValue">
              <tr>
                <td class="label"><xsl:value-of select="$ActualCaption"/></td>
                <td><xsl:value-of select="triggeredValue"/></td>
              </tr>
            </xsl:if>
            <tr>
              <td class="label"><xsl:value-of select="$TimeDateCaption"/></td>
              <td title="{triggeredTimeUtcToolTip}"><xsl:value-of select="triggeredTime"/></td>
            </tr>
            <xsl:if test="comment">
              <tr>
                <td class="label"><xsl:value-of select="$CommentCaption"/></td>
                <!-- The comment comes HTML-encoded, its line breaks as <br>. -->
                <td><xsl:value-of select="comment" disable-output-escaping="yes"/></td>
              </tr>
            </xsl:if>
            <xsl:if test="placeOrderButton">
              <tr>
                <td/>
                <td><input type="button" id="inpAlertDefinitionId" name="{alertDefinitionId}" value="{$BuySellCaption}"/></td>
              </tr>
            </xsl:if>
          </table>
          <xsl:if test="not(doesntNeedDividerLine)"><hr/></xsl:if>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
