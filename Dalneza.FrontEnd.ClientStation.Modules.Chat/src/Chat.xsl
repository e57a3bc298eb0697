<?xml version="1.0" encoding="utf-8"?>
<!-- The chat history (Chat.GetMessageHistoryXml) as the page the chat window shows: a line per
     message with its time, sender and text, oldest first ("down") or newest first ("up"); trade
     ideas carry their recommendationid so a click opens the idea; the page ends at "bottomobj". -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="no"/>
  <xsl:param name="showtime" select="'true'"/>
  <xsl:param name="showbroadcast" select="'true'"/>
  <xsl:param name="dir" select="'ltr'"/>
  <xsl:param name="order" select="'down'"/>
  <xsl:param name="trademakertooltip"/>

  <xsl:template match="/history">
    <html dir="{$dir}">
      <head>
        <style type="text/css">
          body { font-family: Tahoma, Arial, sans-serif; font-size: 8pt; margin: 4px; }
          div { margin: 2px 0; }
          .time { color: #808080; }
          .sender { font-weight: bold; }
          .fromclient .sender { color: #0050a0; }
          .broadcast { color: #804000; }
          .trademaker { cursor: pointer; text-decoration: underline; }
        </style>
      </head>
      <body>
        <xsl:choose>
          <xsl:when test="$order = 'up'">
            <xsl:apply-templates select="message">
              <xsl:sort select="@no" data-type="number" order="descending"/>
            </xsl:apply-templates>
          </xsl:when>
          <xsl:otherwise>
            <xsl:apply-templates select="message"/>
          </xsl:otherwise>
        </xsl:choose>
        <a id="bottomobj" name="bottomobj"></a>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="message[@broadcast = 'true']">
    <xsl:if test="$showbroadcast = 'true'">
      <xsl:call-template name="line"/>
    </xsl:if>
  </xsl:template>

  <!-- The text comes with every tag but links escaped, so it is written as it is. -->
  <xsl:template match="message" name="line">
    <div>
      <xsl:attribute name="class">
        <xsl:if test="@fromclient = 'true'">fromclient </xsl:if>
        <xsl:if test="@broadcast = 'true'">broadcast</xsl:if>
      </xsl:attribute>
      <xsl:if test="$showtime = 'true'">
        <span class="time" title="{@datetime}"><xsl:value-of select="@time"/></span>
        <xsl:text> </xsl:text>
      </xsl:if>
      <xsl:if test="@instrumentIcon != ''">
        <img src="{@instrumentIcon}" alt="{@instrumentTag}"/>
        <xsl:text> </xsl:text>
      </xsl:if>
      <xsl:if test="@sender">
        <span class="sender"><xsl:value-of select="@sender"/>:</span>
        <xsl:text> </xsl:text>
      </xsl:if>
      <xsl:choose>
        <xsl:when test="@trademaker = 'true'">
          <span class="trademaker" recommendationid="{@recommendationid}" title="{$trademakertooltip}">
            <xsl:if test="@iconLocation != ''">
              <img src="{@iconLocation}" recommendationid="{@recommendationid}"/>
              <xsl:text> </xsl:text>
            </xsl:if>
            <xsl:value-of select="." disable-output-escaping="yes"/>
          </span>
        </xsl:when>
        <xsl:otherwise>
          <span><xsl:value-of select="." disable-output-escaping="yes"/></span>
        </xsl:otherwise>
      </xsl:choose>
    </div>
  </xsl:template>
</xsl:stylesheet>
