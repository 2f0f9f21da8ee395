<?xml version="1.0" encoding="utf-8"?>
<!--
  The markdown helper stand-in's preview: draws the document's XML (ParameterDocumentWIFPath, written
  by generate-xml) as an SVG image, a line a block, into ParameterPreviewDirectoryPath, and lists the
  image in the info file at ParameterPreviewImagesInfoPath.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:msxsl="urn:schemas-microsoft-com:xslt"
                xmlns:preview="urn:SyveTia-Markdown-Preview"
                xmlns:svg="http://www.w3.org/2000/svg"
                exclude-result-prefixes="msxsl preview svg">
  <msxsl:script language="C#" implements-prefix="preview">
    <![CDATA[
    // Writes the node-set's first node, with what it holds, as an XML file; answers its path.
    public string save(System.Xml.XPath.XPathNodeIterator nodes, string path)
    {
      nodes.MoveNext();
      System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
      using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(path))
      {
        nodes.Current.WriteSubtree(writer);
      }
      return path;
    }
    ]]>
  </msxsl:script>

  <xsl:param name="ParameterDocumentPath" />
  <xsl:param name="ParameterDocumentWIFPath" />
  <xsl:param name="ParameterPreviewDirectoryPath" />
  <xsl:param name="ParameterPreviewImagesInfoPath" />

  <xsl:variable name="document" select="document($ParameterDocumentWIFPath)/document" />
  <xsl:variable name="lines" select="$document/heading | $document/paragraph | $document/code | $document/list/item | $document/table/row" />
  <xsl:variable name="width" select="600" />
  <xsl:variable name="height" select="24 * count($lines) + 24" />
  <xsl:variable name="imagePath" select="concat($ParameterPreviewDirectoryPath, '/preview-1.svg')" />

  <xsl:template match="/">
    <xsl:variable name="image">
      <svg:svg width="{$width}" height="{$height}">
        <svg:rect width="{$width}" height="{$height}" fill="white" />
        <xsl:apply-templates select="$lines" mode="line" />
      </svg:svg>
    </xsl:variable>
    <xsl:variable name="info">
      <PreviewImages document="{$ParameterDocumentPath}">
        <Image path="{$imagePath}" width="{$width}" height="{$height}" />
      </PreviewImages>
    </xsl:variable>
    <Preview image="{preview:save(msxsl:node-set($image), $imagePath)}"
             info="{preview:save(msxsl:node-set($info), $ParameterPreviewImagesInfoPath)}" />
  </xsl:template>

  <!-- A line of the image: headings bold, larger by their level -->
  <xsl:template match="heading" mode="line">
    <svg:text x="12" y="{24 * position()}" font-size="{24 - 2 * @level}" font-weight="bold"><xsl:value-of select="normalize-space(.)" /></svg:text>
  </xsl:template>
  <xsl:template match="*" mode="line">
    <svg:text x="12" y="{24 * position()}" font-size="14">
      <xsl:apply-templates select="." mode="marker" />
      <xsl:value-of select="normalize-space(.)" />
    </svg:text>
  </xsl:template>

  <!-- A bullet or a number before a list item; nothing before other lines -->
  <xsl:template match="item[../@type = 'bullet']" mode="marker">&#x2022; </xsl:template>
  <xsl:template match="item[../@type = 'number']" mode="marker"><xsl:value-of select="count(preceding-sibling::item) + 1" />. </xsl:template>
  <xsl:template match="*" mode="marker" />
</xsl:stylesheet>
