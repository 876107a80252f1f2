<?xml version="1.0" encoding="utf-8"?>
<!-- Print template for a DTM's documentation: clsXmlTransformer fills the $(...) texts and the print settings (xsl:param). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:param name="parParsView">table</xsl:param>
  <xsl:param name="parGridLines">1</xsl:param>
  <xsl:param name="parDeviceDescr">1</xsl:param>
  <xsl:param name="parGraphics">1</xsl:param>
  <xsl:param name="parParGroupTitle">1</xsl:param>
  <xsl:param name="parAttrNames">1</xsl:param>
  <xsl:param name="parUnit">1</xsl:param>
  <xsl:param name="parStatus">1</xsl:param>
  <xsl:param name="parRanges">1</xsl:param>
  <xsl:param name="parDescription">1</xsl:param>
  <xsl:param name="parUnitList">1</xsl:param>
  <xsl:template match="/">
    <html>
      <head><title>$(DTMNAME)</title></head>
      <body>
        <h1>$(DTMNAME)</h1>
        <xsl:if test="$parDeviceDescr = '1'">
          <h2>$(DeviceDescription)</h2>
          <table border="{$parGridLines}">
            <xsl:for-each select="/*/*[not(*) and normalize-space()] | /*/*/@*">
              <tr><td><xsl:value-of select="local-name()"/></td><td><xsl:value-of select="."/></td></tr>
            </xsl:for-each>
          </table>
        </xsl:if>
        <h2>$(DeviceParameters)</h2>
        <table border="{$parGridLines}">
          <tr>
            <th>$(Name)</th><th>$(Value)</th>
            <xsl:if test="$parUnit = '1'"><th>$(Unit)</th></xsl:if>
            <xsl:if test="$parStatus = '1'"><th>$(State)</th></xsl:if>
          </tr>
          <xsl:for-each select="//*[@name and @value]">
            <tr>
              <td><xsl:value-of select="@name"/></td>
              <td><xsl:value-of select="@value"/></td>
              <xsl:if test="$parUnit = '1'"><td><xsl:value-of select="@unit"/></td></xsl:if>
              <xsl:if test="$parStatus = '1'"><td><xsl:value-of select="@state"/></td></xsl:if>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
