<?xml version="1.0" encoding="utf-8"?>
<!-- Release notes and the files to update: the notes first, then one row per file with its state and versions.
     The labels come in as parameters, in the user's language. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:param name="NewUpdateModuleMissing"/>
  <xsl:param name="NewUpdateModuleNew"/>
  <xsl:param name="NewUpdateModuleUpgrade"/>
  <xsl:param name="NewUpdateResourceMissing"/>
  <xsl:param name="NewUpdateResourceUpgrade"/>
  <xsl:param name="NewUpdateModuleHeaderText"/>

  <xsl:template match="/update">
    <html>
      <head/>
      <body>
        <xsl:for-each select="releasenote">
          <h4 class="headline"><xsl:value-of select="header"/></h4>
          <div class="line"><xsl:value-of select="body" disable-output-escaping="yes"/></div>
        </xsl:for-each>
        <xsl:if test="upgrade">
          <h4 class="headline"><xsl:value-of select="$NewUpdateModuleHeaderText"/></h4>
          <table>
            <xsl:for-each select="upgrade">
              <tr>
                <td class="label"><xsl:value-of select="@name"/></td>
                <td>
                  <xsl:choose>
                    <xsl:when test="@resource = 'True' and @localversion = '0.0.0.0'"><xsl:value-of select="$NewUpdateResourceMissing"/></xsl:when>
                    <xsl:when test="@resource = 'True'"><xsl:value-of select="$NewUpdateResourceUpgrade"/></xsl:when>
                    <xsl:when test="@filestate = 'ClientFileMissing'"><xsl:value-of select="$NewUpdateModuleMissing"/></xsl:when>
                    <xsl:when test="@localversion = '0.0.0.0'"><xsl:value-of select="$NewUpdateModuleNew"/></xsl:when>
                    <xsl:otherwise><xsl:value-of select="$NewUpdateModuleUpgrade"/></xsl:otherwise>
                  </xsl:choose>
                </td>
                <td><xsl:value-of select="@localversion"/></td>
                <td><xsl:value-of select="@latestversion"/></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:if>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
