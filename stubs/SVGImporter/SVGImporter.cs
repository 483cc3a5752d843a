// Stands in for the SVG Importer package: a blank vector asset and a renderer that keeps its state and draws nothing.
using UnityEngine;

namespace SVGImporter
{
	public class SVGAsset : Object
	{
	}

	public class SVGRenderer : Renderer
	{
		public SVGAsset vectorGraphics;
		public Color color = Color.white;
	}
}
