using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The prefabs the game loads from Resources, built as placeholders: the components and fields the
/// code reads, blank art.
/// </summary>
public static class Prefabs {
	public static void RegisterAll() {
		foreach (string id in PlayerIDs()) {
			Engine.RegisterPrefab("players FE/" + id, () => FrontEndPlayer(id));
			Engine.RegisterPrefab("players match/" + id, () => MatchPlayer(id));
		}
		HubListsScene.RegisterPrefabs();
		SquadTransferScene.RegisterPrefabs();
		MatchScenes.RegisterPrefabs();
	}

	/// <summary>
	/// The model ids PlayerManager reads, one a line.
	/// </summary>
	static string[] PlayerIDs() {
		TextAsset ids = Resources.Load<TextAsset>("PlayerIDs");
		return ids.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
	}

	static Material BlankMaterial(string name) {
		Material material = new Material(Shader.Find("Diffuse"));
		material.name = name;
		return material;
	}

	static AnimationClip Clip(string name, float length, WrapMode wrapMode) {
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		clip.wrapMode = wrapMode;
		return clip;
	}

	#region players FE

	/// <summary>
	/// The clips MainMenu3DPlayerView plays; the idles loop.
	/// </summary>
	static readonly string[] FrontEndPlayerClips = {
		"jog_08", "overHand_throw_01", "catch_stomach_01", "pass_short_01-RF_WZ", "lobpass_01", "run_01_08", "wave",
		"stretches", "squats", "warmup_jump"
	};
	static readonly string[] FrontEndPlayerIdles = { "idle_06", "tiredZZZ_idle" };

	/// <summary>
	/// A main-menu player as PlayerManager.LoadFrontEndPlayer loads it: MainMenu3DPlayerView on a
	/// plinth (its second material shows the fitness), the body whose first material takes the kit,
	/// the animation clips, the bones it reads, the keeper's gloves and the tired player's Z's.
	/// </summary>
	static GameObject FrontEndPlayer(string id) {
		MainMenu3DPlayerView view = SceneBuilder.Add<MainMenu3DPlayerView>(id);
		Transform root = view.transform;

		Plinth plinth = SceneBuilder.Add<Plinth>("Plinth", root);
		MeshRenderer plinthRenderer = plinth.gameObject.AddComponent<MeshRenderer>();
		plinthRenderer.sharedMaterials = new Material[] { BlankMaterial("plinth"), BlankMaterial("plinth_fitness") };
		Material[] fitnessMaterials = new Material[Enum.GetNames(typeof(Player.FitnessState)).Length];
		for (int i = 0; i < fitnessMaterials.Length; i++) {
			fitnessMaterials[i] = BlankMaterial("plinth_" + (Player.FitnessState)i);
		}
		SceneBuilder.Set(plinth, "m_plinthRenderer", plinthRenderer);
		SceneBuilder.Set(plinth, "m_fitnessMaterials", fitnessMaterials);

		SkinnedMeshRenderer body = SceneBuilder.Add<SkinnedMeshRenderer>("Body", root);
		body.sharedMaterials = new Material[] { BlankMaterial("kit") };

		Animation animation = view.gameObject.AddComponent<Animation>();
		foreach (string clip in FrontEndPlayerIdles) {
			animation.AddClip(Clip(clip, 2f, WrapMode.Loop), clip);
		}
		foreach (string clip in FrontEndPlayerClips) {
			animation.AddClip(Clip(clip, 1f, WrapMode.Once), clip);
		}
		animation.clip = animation.GetClip("idle_06");

		Transform bip = SceneBuilder.Create("Bip001", root).transform;
		Transform hand = SceneBuilder.Create("Hand", bip).transform;
		hand.localPosition = new Vector3(0.3f, 1.2f, 0.3f);
		GameObject gloves = SceneBuilder.Create("Gloves", root);
		gloves.SetActive(false);

		SceneBuilder.Set(view, "m_plinth", plinth);
		SceneBuilder.Set(view, "m_bodyRendererLOD1", body);
		SceneBuilder.Set(view, "m_fitnessStateAnimation", animation);
		SceneBuilder.Set(view, "m_goalie_gloves", gloves);
		SceneBuilder.Set(view, "m_bipTransform", bip);
		SceneBuilder.Set(view, "m_handTransform", hand);
		SceneBuilder.Set(view, "m_lowerZAlphaTweener", ZTweener("LowerZ", root, 0f));
		SceneBuilder.Set(view, "m_upperZAlphaTweener", ZTweener("UpperZ", root, 0.5f));
		SceneBuilder.Set(view, "m_fitnessProps", FitnessProps());

		view.gameObject.layer = LayerMask.NameToLayer("3D_Player");
		foreach (Transform child in root) {
			child.gameObject.layer = view.gameObject.layer;
		}
		// Saved switched on: each copy wakes as it is made.
		view.gameObject.SetActive(true);
		return view.gameObject;
	}

	/// <summary>
	/// A "Z" over a tired player's head, fading out every 1.5 seconds after its delay.
	/// </summary>
	static AlphaTweener ZTweener(string name, Transform parent, float delay) {
		AlphaTweener tweener = SceneBuilder.Add<AlphaTweener>(name, parent);
		MeshRenderer renderer = tweener.gameObject.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = BlankMaterial("z");
		SceneBuilder.Set(tweener, "m_renderer", renderer);
		SceneBuilder.Set(tweener, "m_repeatRate", 1.5f);
		SceneBuilder.Set(tweener, "m_delayTime", delay);
		return tweener;
	}

	/// <summary>
	/// One prop group per fitness state (MainMenu3DPlayerView's private FitnessProp), none holding
	/// props.
	/// </summary>
	static Array FitnessProps() {
		Type propType = typeof(MainMenu3DPlayerView).GetNestedType("FitnessProp", BindingFlags.NonPublic);
		Array props = Array.CreateInstance(propType, Enum.GetNames(typeof(Player.FitnessState)).Length);
		for (int i = 0; i < props.Length; i++) {
			object prop = Activator.CreateInstance(propType);
			SceneBuilder.Set(prop, "m_props", new GameObject[0]);
			props.SetValue(prop, i);
		}
		return props;
	}

	#endregion

	#region players match

	/// <summary>
	/// The clips the code plays by name on a match player or keeper (the sign-up captain celebrates).
	/// </summary>
	static readonly string[] MatchPlayerClips = {
		"reaction_celebrate_1", "reaction_celebrate_2", "directing", "pissed_01", "cheer_2_arms_above_head",
		"overHand_throw_01", "reaction_protest_no_01", "reaction_protest_no_02", "reaction_noooooo",
		"reaction_sad_walk", "getUp-quickly", "getUp-normal", "getUp-catch"
	};
	static readonly string[] MatchPlayerIdles = {
		"idle_06", "idle_alert", "defensive-idle-alert", "defence-idle-stationary_LT_WZ", "defence-idle-stationary_RT_WZ"
	};
	/// <summary>
	/// The movement cycles of a chance's paths and the keeper's shuffles (looping), and the keeper's
	/// save animations, left and right (ChanceScenes sets them up).
	/// </summary>
	static readonly string[] MatchPlayerCycles = {
		"walk_01", "jog_01", "run_01", "gk_shuffle_forward", "gk_shuffle_sideways", "gk_idle"
	};
	static readonly string[] MatchPlayerSaves = {
		"gk_catch_chest_left", "gk_catch_chest_right", "gk_dive_low_left", "gk_dive_low_right", "gk_dive_high_left", "gk_dive_high_right"
	};

	/// <summary>
	/// A match player as PlayerManager.LoadMatchPlayer loads it: PlayerModelReferences with the clips,
	/// the bones, the head camera, the body whose first material takes the kit (the second is the
	/// skin), the head and hair renderers, the colliders and a kinematic rigidbody.
	/// </summary>
	static GameObject MatchPlayer(string id) {
		PlayerModelReferences refs = SceneBuilder.Add<PlayerModelReferences>(id);
		Transform root = refs.transform;

		refs.m_animation = refs.gameObject.AddComponent<Animation>();
		foreach (string clip in MatchPlayerIdles) {
			refs.m_animation.AddClip(Clip(clip, 2f, WrapMode.Loop), clip);
		}
		foreach (string clip in MatchPlayerClips) {
			refs.m_animation.AddClip(Clip(clip, 3f, WrapMode.Once), clip);
		}
		foreach (string clip in MatchPlayerCycles) {
			refs.m_animation.AddClip(Clip(clip, 0.8f, WrapMode.Loop), clip);
		}
		foreach (string clip in MatchPlayerSaves) {
			refs.m_animation.AddClip(Clip(clip, 1.2f, WrapMode.Once), clip);
		}
		refs.m_model_base_transform = root;
		refs.m_model_base_gameobject = refs.gameObject;
		refs.m_model_rigidbody = refs.gameObject.AddComponent<Rigidbody>();
		refs.m_model_rigidbody.isKinematic = true;
		BoxCollider bodyCollider = refs.gameObject.AddComponent<BoxCollider>();
		bodyCollider.center = new Vector3(0f, 0.9f, 0f);
		bodyCollider.size = new Vector3(0.5f, 1.8f, 0.4f);
		refs.m_player_colliders.Add(bodyCollider);

		// The hips the keeper's model is re-centred on after a dive.
		SceneBuilder.Create("Bip", root);
		refs.m_upper_body_spine_bone = SceneBuilder.Create("Spine", root).transform;
		refs.m_head_bone = SceneBuilder.Create("Head", refs.m_upper_body_spine_bone).transform;
		refs.m_head_camera_anchor = SceneBuilder.Create("HeadCameraAnchor", refs.m_head_bone).transform;
		refs.m_head_camera = SceneBuilder.Add<Camera>("HeadCamera", refs.m_head_camera_anchor);
		refs.m_head_camera.enabled = false;
		refs.m_left_hand_collider = SceneBuilder.Add<BoxCollider>("LeftHandPad", refs.m_upper_body_spine_bone);
		refs.m_right_hand_collider = SceneBuilder.Add<BoxCollider>("RightHandPad", refs.m_upper_body_spine_bone);
		refs.m_left_hand_pad = refs.m_left_hand_collider.transform;
		refs.m_right_hand_pad = refs.m_right_hand_collider.transform;
		refs.m_goalie_gloves = SceneBuilder.Create("Gloves", root);
		refs.m_goalie_gloves.SetActive(false);

		refs.m_skin_material_reference = BlankMaterial("skin");
		SkinnedMeshRenderer body = SceneBuilder.Add<SkinnedMeshRenderer>("Body", root);
		body.sharedMaterials = new Material[] { BlankMaterial("kit"), refs.m_skin_material_reference };
		// Two body parts: MatchPlayer.SetPlayerVisiblity switches both.
		SkinnedMeshRenderer legs = SceneBuilder.Add<SkinnedMeshRenderer>("Legs", root);
		legs.sharedMaterials = new Material[] { BlankMaterial("kit"), refs.m_skin_material_reference };
		refs.m_body_mesh_renderers = new SkinnedMeshRenderer[] { body, legs };
		refs.m_invisible_body_mesh_renderer = SceneBuilder.Add<SkinnedMeshRenderer>("InvisibleBody", root);
		refs.m_head_mesh_renderer = SceneBuilder.Add<SkinnedMeshRenderer>("HeadMesh", refs.m_head_bone);
		refs.m_head_mesh_renderer.sharedMaterial = refs.m_skin_material_reference;
		refs.m_invisible_head_mesh_renderer = SceneBuilder.Add<SkinnedMeshRenderer>("InvisibleHead", refs.m_head_bone);
		refs.m_hair_mesh_renderer = SceneBuilder.Add<MeshRenderer>("Hair", refs.m_head_bone);
		refs.m_hair_mesh_renderer.sharedMaterial = BlankMaterial("hair");

		// Saved switched on: each copy wakes as it is made.
		refs.gameObject.SetActive(true);
		return refs.gameObject;
	}

	#endregion
}
