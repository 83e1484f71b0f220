<?xml version="1.0" encoding="utf-8"?>
<!-- Copies the output tree and leaves out every element below the root that holds no text and no attribute anywhere inside it. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>
  <xsl:template match="*[parent::*][not(normalize-space(.))][not(descendant-or-self::*/@*)]"/>
</xsl:stylesheet>
