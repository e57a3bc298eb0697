<?xml version="1.0" encoding="utf-8"?>
<!-- Turns a story read with the XMLNEWS style sheet into HTML. StoryFetchSubscription passes the
     parameters and the StoryXSLTHelper (urn:storyHelper). Related items link as
     related:company|sector|subject|region/CODE. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:xn="urn:newsedge:local:xmlnews" xmlns:helper="urn:storyHelper" exclude-result-prefixes="xn helper">
  <xsl:output method="html" indent="no" />
  <xsl:param name="rtl" select="false()" />
  <xsl:param name="locale" select="''" />
  <xsl:param name="includeRelatedFooter" select="false()" />
  <xsl:param name="providerID" select="''" />
  <xsl:param name="showBody" select="true()" />
  <xsl:param name="showHeadline" select="true()" />
  <xsl:param name="showDate" select="true()" />
  <xsl:param name="showImage" select="false()" />
  <xsl:param name="showPrintIcon" select="false()" />
  <xsl:param name="showRelatedCompanies" select="false()" />
  <xsl:param name="showRelatedSectors" select="false()" />
  <xsl:param name="showRelatedSubjects" select="false()" />
  <xsl:param name="showRelatedRegions" select="false()" />
  <xsl:param name="includeRelatedLinks" select="false()" />
  <xsl:param name="showHeadlinesPlaintext" select="false()" />
  <xsl:param name="outputFullHtml" select="false()" />
  <xsl:param name="showOpenReportLink" select="false()" />

  <xsl:template match="/">
    <xsl:choose>
      <xsl:when test="$outputFullHtml">
        <html lang="{$locale}">
          <head><title><xsl:value-of select="xn:story/xn:headline" /></title></head>
          <body><xsl:apply-templates select="xn:story" /></body>
        </html>
      </xsl:when>
      <xsl:otherwise><xsl:apply-templates select="xn:story" /></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="xn:story">
    <div class="story {$providerID}">
      <xsl:if test="$rtl"><xsl:attribute name="dir">rtl</xsl:attribute></xsl:if>
      <xsl:if test="$showPrintIcon"><a class="print" href="javascript:window.print()">&#x2399;</a></xsl:if>
      <xsl:variable name="title" select="helper:ProcessTitle(string(xn:headline))" />
      <xsl:if test="$showHeadline">
        <xsl:choose>
          <xsl:when test="$showHeadlinesPlaintext"><xsl:value-of select="$title" /></xsl:when>
          <xsl:otherwise><h1 class="headline"><xsl:value-of select="$title" /></h1></xsl:otherwise>
        </xsl:choose>
      </xsl:if>
      <xsl:if test="$showDate"><div class="date"><xsl:value-of select="concat(translate(xn:date, 'T', ' '), ' ', xn:wire)" /></div></xsl:if>
      <xsl:if test="$showBody"><div class="body"><xsl:apply-templates select="xn:body/node()" mode="body" /></div></xsl:if>
      <xsl:if test="$showOpenReportLink and helper:HasReportLink()">
        <a class="report" href="{helper:GetReportLink()}"><xsl:value-of select="helper:GetString('OpenReportLinkText')" /></a>
      </xsl:if>
      <xsl:if test="$includeRelatedFooter">
        <div class="related">
          <h2><xsl:value-of select="helper:GetString('RelatedNews')" /></h2>
          <xsl:if test="$showRelatedCompanies and helper:HasInstruments()">
            <xsl:call-template name="section">
              <xsl:with-param name="key" select="'Companies'" />
              <xsl:with-param name="items">
                <xsl:for-each select="xn:companyCode">
                  <xsl:variable name="code" select="helper:FixCode(string(.))" />
                  <xsl:if test="helper:IsValidInstrument($code)">
                    <xsl:call-template name="item">
                      <xsl:with-param name="kind" select="'company'" />
                      <xsl:with-param name="code" select="$code" />
                      <xsl:with-param name="text" select="helper:GetInstrumentDescription($code)" />
                      <xsl:with-param name="tooltip" select="'CompanyLinkTooltip'" />
                    </xsl:call-template>
                  </xsl:if>
                </xsl:for-each>
              </xsl:with-param>
            </xsl:call-template>
          </xsl:if>
          <xsl:if test="$showRelatedSectors and helper:HasSectors()">
            <xsl:call-template name="section">
              <xsl:with-param name="key" select="'Sectors'" />
              <xsl:with-param name="items">
                <xsl:for-each select="xn:industryCode">
                  <xsl:variable name="code" select="helper:FixCode(string(.))" />
                  <xsl:if test="helper:IsValidSector($code)">
                    <xsl:call-template name="item">
                      <xsl:with-param name="kind" select="'sector'" />
                      <xsl:with-param name="code" select="$code" />
                      <xsl:with-param name="text" select="helper:GetSectorDescription($code)" />
                      <xsl:with-param name="tooltip" select="'SectorLinkTooltip'" />
                    </xsl:call-template>
                  </xsl:if>
                </xsl:for-each>
              </xsl:with-param>
            </xsl:call-template>
          </xsl:if>
          <xsl:if test="$showRelatedSubjects and helper:HasSubjects()">
            <xsl:call-template name="section">
              <xsl:with-param name="key" select="'Subjects'" />
              <xsl:with-param name="items">
                <xsl:for-each select="xn:subjectCode">
                  <xsl:variable name="code" select="helper:FixCode(string(.))" />
                  <xsl:if test="helper:IsValidSubject($code)">
                    <xsl:call-template name="item">
                      <xsl:with-param name="kind" select="'subject'" />
                      <xsl:with-param name="code" select="$code" />
                      <xsl:with-param name="text" select="helper:GetSubjectDescription($code)" />
                      <xsl:with-param name="tooltip" select="'SubjectLinkTooltip'" />
                    </xsl:call-template>
                  </xsl:if>
                </xsl:for-each>
              </xsl:with-param>
            </xsl:call-template>
          </xsl:if>
          <xsl:if test="$showRelatedRegions and helper:HasRegions()">
            <xsl:call-template name="section">
              <xsl:with-param name="key" select="'Regions'" />
              <xsl:with-param name="items">
                <xsl:for-each select="xn:locationCode">
                  <xsl:variable name="code" select="helper:FixCode(string(.))" />
                  <xsl:if test="helper:IsValidRegion($code)">
                    <xsl:call-template name="item">
                      <xsl:with-param name="kind" select="'region'" />
                      <xsl:with-param name="code" select="$code" />
                      <xsl:with-param name="text" select="helper:GetRegionDescription($code)" />
                      <xsl:with-param name="tooltip" select="'RegionLinkTooltip'" />
                    </xsl:call-template>
                  </xsl:if>
                </xsl:for-each>
              </xsl:with-param>
            </xsl:call-template>
          </xsl:if>
        </div>
      </xsl:if>
    </div>
  </xsl:template>

  <!-- The body's markup, copied without the story's namespace declarations. -->
  <xsl:template match="*" mode="body">
    <xsl:element name="{local-name()}"><xsl:copy-of select="@*" /><xsl:apply-templates mode="body" /></xsl:element>
  </xsl:template>

  <xsl:template name="section">
    <xsl:param name="key" />
    <xsl:param name="items" />
    <div class="section {$key}">
      <h3><xsl:value-of select="helper:GetString($key)" /></h3>
      <ul><xsl:copy-of select="$items" /></ul>
    </div>
  </xsl:template>

  <xsl:template name="item">
    <xsl:param name="kind" />
    <xsl:param name="code" />
    <xsl:param name="text" />
    <xsl:param name="tooltip" />
    <li>
      <xsl:choose>
        <xsl:when test="$includeRelatedLinks">
          <a href="related:{$kind}/{$code}" title="{helper:GetString($tooltip)}"><xsl:value-of select="$text" /></a>
        </xsl:when>
        <xsl:otherwise><xsl:value-of select="$text" /></xsl:otherwise>
      </xsl:choose>
    </li>
  </xsl:template>
</xsl:stylesheet>
