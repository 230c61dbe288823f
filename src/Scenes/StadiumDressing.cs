using UnityEngine;

/// <summary>
/// A stadium's dressing around the pitch (104 by 68, the goal at +x): its render settings by day
/// or night, the scrolling advert boards behind the goal, the corner flags, the crowd with its
/// Mexican wave and its generator (saved with the camera flash it lays out), the debug marker kept
/// only in the day stadium, and the debug cameras on the number keys.
/// </summary>
public static class StadiumDressing {
	public static void Build(Transform stadium, bool night) {
		RenderSettingsManager render = SceneBuilder.Add<RenderSettingsManager>("RenderSettings", stadium);
		SceneBuilder.Set(render, "m_fog", night);
		SceneBuilder.Set(render, "m_fogColor", night ? new Color(0.05f, 0.06f, 0.1f) : new Color(0.75f, 0.8f, 0.85f));
		SceneBuilder.Set(render, "m_fogMode", FogMode.Linear);
		SceneBuilder.Set(render, "m_linearFogStart", 80f);
		SceneBuilder.Set(render, "m_linearFogEnd", 300f);
		SceneBuilder.Set(render, "m_ambientLight", night ? new Color(0.2f, 0.2f, 0.25f) : new Color(0.5f, 0.5f, 0.5f));
		SceneBuilder.Set(render, "m_haloStrength", 0.5f);
		SceneBuilder.Set(render, "m_flareStrength", 1f);
		SceneBuilder.Set(render, "m_flareFadeSpeed", 3f);

		for (int side = -1; side <= 1; side += 2) {
			AdvertsAnimator adverts = SceneBuilder.Add<AdvertsAnimator>(side < 0 ? "AdvertsLeft" : "AdvertsRight", stadium);
			adverts.transform.position = new Vector3(56f, 0.5f, side * 12f);
			SceneBuilder.Set(adverts, "m_material", Renderer(adverts.gameObject, "adverts"));
			SceneBuilder.Set(adverts, "m_num_rows", 4);
			SceneBuilder.Set(adverts, "m_anim_length", new Vector2(6f, 0.5f));
			SceneBuilder.Set(adverts, "m_size", new Vector2(1f, 0f));
		}

		foreach (Vector3 corner in new[] { new Vector3(52f, 0f, 34f), new Vector3(52f, 0f, -34f), new Vector3(-52f, 0f, 34f), new Vector3(-52f, 0f, -34f) }) {
			FlagWaver flag = SceneBuilder.Add<FlagWaver>("CornerFlag", stadium);
			flag.transform.position = corner;
			flag.m_from_euler_rotation_min = new Vector3(0f, -20f, 0f);
			flag.m_from_euler_rotation_max = new Vector3(0f, -10f, 0f);
			flag.m_to_euler_rotation_min = new Vector3(0f, 10f, 0f);
			flag.m_to_euler_rotation_max = new Vector3(0f, 20f, 0f);
		}

		GameObject crowd = SceneBuilder.Create("Crowd", stadium);
		MexcianWave wave = crowd.AddComponent<MexcianWave>();
		SceneBuilder.Set(wave, "m_crowdMaterial", Renderer(crowd, "crowd"));
		SceneBuilder.Set(wave, "m_duration", 4f);
		BuildCrowdGenerator(crowd);

		if (!night) {
			SceneBuilder.Create("StadiumDebugObject", stadium).AddComponent<StadiumDebugObject>();
		}

		SceneBuilder.Add<DebugModeManager>("DebugModeManager", stadium);
	}

	/// <summary>
	/// One stand behind the goal; the flash it lays out is a prefab (kept here switched off), and
	/// the generator switches itself off when the scene loads.
	/// </summary>
	static void BuildCrowdGenerator(GameObject crowd) {
		CrowdGenerator generator = crowd.AddComponent<CrowdGenerator>();
		GameObject flash = SceneBuilder.Create("CameraFlash", crowd.transform);
		flash.SetActive(false);
		Renderer(flash, "camera_flash");
		SpriteAnim sprite = flash.AddComponent<SpriteAnim>();
		sprite.fps = 12;
		sprite.anims = new SpriteAnim.SAnimation[] { new SpriteAnim.SAnimation { name = "flash", prefix = "camera_flash_", firstFrame = 1, lastFrame = 4, digitLen = 2 } };
		sprite.defaultAnim = "flash";
		generator.m_camera_flash = flash;

		CrowdGenerator.SeatingBlock block = new CrowdGenerator.SeatingBlock {
			id = "behind_goal", n_rows = 8, n_cols = 20, repetitions = 1,
			start_point = new Vector3(62f, 2f, -20f), offset_cols = new Vector3(0f, 0f, 1f),
			offset_rows = new Vector3(0.8f, 0.6f, 0f), start_point_offset = new Vector3(0f, 0f, 20f)
		};
		generator.m_stands = new CrowdGenerator.Stand[] { new CrowdGenerator.Stand { id = "home_end", blocks = new[] { block } } };
	}

	static Material Renderer(GameObject go, string materialName) {
		Material material = new Material(Shader.Find("Diffuse"));
		material.name = materialName;
		go.AddComponent<MeshRenderer>().sharedMaterial = material;
		return material;
	}
}
