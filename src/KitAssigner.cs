/*
 * Applies kits to a team's renderers. SetKits loads or bakes the team kit once and gives renderers
 * 1 onward that kit with number i + 1. Renderer 0 gets the goalie texture with number 1, and every
 * renderer gets the team's number color. SetKit uses the texture stored by SetKits, so it needs a
 * prior SetKits call.
 */
using UnityEngine;
using System.Collections.Generic;

public class KitAssigner : MonoBehaviour {

	[SerializeField]
	private Texture m_activeGoalieKitTexture;

	[SerializeField]
	private Texture m_passiveGoalieKitTexture;

    private Texture2D kitTexture;

	public void SetKit(SkinnedMeshRenderer skinnedRenderer,
        bool isActiveTeam, int kitNumber, bool forceRebake = false) {
        skinnedRenderer.materials[0].mainTexture = this.kitTexture;

        Texture numberTexture = KitManager.LoadKitNumber(kitNumber + 1);
		skinnedRenderer.materials[0].SetTexture("_Number", numberTexture);
		Color numberColor = isActiveTeam ? TeamManager.ActiveTeam.KitNumberColor : TeamManager.PassiveTeam.KitNumberColor;
        skinnedRenderer.materials[0].SetColor("_NumberC", numberColor);
	}

	public void SetKits(List<SkinnedMeshRenderer> skinnedRenderers, bool isActiveTeam, bool forceRebake = false) {
		this.kitTexture = KitManager.LoadKit(isActiveTeam, false, forceRebake);

		// Normal (non-goalie) kits
		for (int i = 1; i < skinnedRenderers.Count; ++i) {
			this.SetKit(skinnedRenderers[i], isActiveTeam, i, forceRebake);
		}

		// Goalie kits
		skinnedRenderers[0].materials[0].mainTexture = isActiveTeam ? this.m_activeGoalieKitTexture : this.m_passiveGoalieKitTexture;
		skinnedRenderers[0].materials[0].SetTexture("_Number", KitManager.LoadKitNumber(1));
		skinnedRenderers[0].materials[0].SetColor("_NumberC", isActiveTeam ?
            TeamManager.ActiveTeam.KitNumberColor : TeamManager.PassiveTeam.KitNumberColor);

		// Frees assets left unreferenced once the new textures replace the old ones.
		Resources.UnloadUnusedAssets();
	}
}
