// Stand-in for NGUI's UITexture: a widget showing a texture with an optional material.
using UnityEngine;

public class UITexture : UIWidget {
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMaterial;

	// NGUI's mainTexture falls back to the material's texture when none is set.
	public Texture mainTexture {
		get { return mTexture != null ? mTexture : (mMaterial != null ? mMaterial.mainTexture : null); }
		set { mTexture = value; }
	}

	public Material material { get { return mMaterial; } set { mMaterial = value; } }
}
