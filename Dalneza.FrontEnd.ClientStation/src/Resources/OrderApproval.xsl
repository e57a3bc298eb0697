<?xml version="1.0" encoding="utf-8"?>
<!-- Order approval: the account, instrument and position, then one column per order with a row
     per order label. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:param name="styleRowHighlightColor" select="'RGB(240,240,240)'"/>

  <xsl:template match="/OrderForm">
    <html>
      <head>
        <style type="text/css">.rowHighlight { background-color: <xsl:value-of select="$styleRowHighlightColor"/>; }</style>
      </head>
      <body>
        <h3><xsl:value-of select="TopTitle"/></h3>
        <table class="details">
          <xsl:for-each select="*[@label and not(self::Position)]">
            <tr>
              <td class="label"><xsl:value-of select="@label"/></td>
              <td class="value">
                <xsl:choose>
                  <xsl:when test="*">
                    <xsl:for-each select="*[normalize-space(.) != '']">
                      <xsl:if test="position() &gt; 1"><br/></xsl:if>
                      <xsl:value-of select="."/>
                    </xsl:for-each>
                  </xsl:when>
                  <xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
                </xsl:choose>
              </td>
            </tr>
          </xsl:for-each>
        </table>
        <xsl:if test="Position">
          <h4><xsl:value-of select="PositionTitle"/></h4>
          <table class="details">
            <xsl:for-each select="Position/*">
              <tr>
                <td class="label"><xsl:value-of select="@label"/></td>
                <td class="value"><xsl:value-of select="."/></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:if>
        <xsl:if test="OrderLabel">
          <h4><xsl:value-of select="OrdersTitle"/></h4>
          <table class="orders">
            <xsl:variable name="orders" select="*[starts-with(local-name(), 'Order') and translate(substring(local-name(), 6), '0123456789', '') = '' and string-length(local-name()) &gt; 5]"/>
            <xsl:for-each select="OrderLabel/*">
              <xsl:variable name="field" select="local-name()"/>
              <tr class="{@class}">
                <td class="label"><xsl:value-of select="."/></td>
                <xsl:for-each select="$orders">
                  <td>
                    <xsl:for-each select="*[local-name() = $field]">
                      <xsl:choose>
                        <xsl:when test="@important = 'True'"><b><xsl:value-of select="."/></b></xsl:when>
                        <xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
                      </xsl:choose>
                    </xsl:for-each>
                  </td>
                </xsl:for-each>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:if>
        <xsl:for-each select="UnderlyingLegs">
          <h4><xsl:value-of select="@label"/></h4>
          <table class="orders">
            <xsl:for-each select="*">
              <tr>
                <xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
