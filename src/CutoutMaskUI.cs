using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image whose material stencil test is NotEqual, so it draws outside the stencil area.
/// </summary>
public class CutoutMaskUI : Image {
	public override Material materialForRendering {
		get {
			// A new material is created on every read of this property.
			Material material = new Material(base.materialForRendering);
			material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
			return material;
		}
	}
}
