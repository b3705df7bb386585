using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image whose material stencil test is NotEqual, so it draws outside the stencil area.
/// </summary>
public class CutoutMaskUI : Image {
	private Material cutoutMaterial;
	private Material cutoutSource;

	public override Material materialForRendering {
		get {
			// The copy is made again only when the base material changes; the old copy is destroyed.
			Material source = base.materialForRendering;
			if (cutoutMaterial == null || cutoutSource != source) {
				if (cutoutMaterial != null)
					Destroy(cutoutMaterial);
				cutoutSource = source;
				Material material = new Material(source);
				material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
				cutoutMaterial = material;
			}
			return cutoutMaterial;
		}
	}
}
