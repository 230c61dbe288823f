/*
 * Runs the kit-design part of sign-up as a six-stage wizard (0 to 5) inside one screen. Stage 0
 * shows only the pattern picker; stages 1 to 4 show the 3D kit preview with a section icon, and
 * stage 5 shows the preview with the number-color label instead. Show seeds the preview with
 * random shirt colors on the first call only. After that, each Next or Prev request moves
 * m_wizardStageIndex and calls SetupWizardStage again. Stepping forward past stage 5 writes the
 * chosen colors and pattern to KitManager and SignUpManager, then calls the progression callback.
 * Choosing pattern 6 makes both directions skip stage 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SignUpTeamKitView : SignUpView
{
	[SerializeField] KitPreviewManager m_kitPreviewManager;
	[SerializeField] KitPatternPickerView m_kitPatternPickerView;
	[SerializeField] GameObject m_kitSectionSymbolContainer;
	[SerializeField] GameObject m_kitSectionNumberColorLabel;
	[SerializeField] UISprite m_kitSectionSymbol;
	/// <summary>
	/// Indexed directly by stage number 0 to 5 in SetupWizardStage, so it needs at least six
	/// entries.
	/// </summary>
	[SerializeField] string[] m_kitSectionTitles;
	/// <summary>
	/// Indexed by stage minus one, clamped to 0..3. Stage 3 gives index 2, "shortsIcon". Stages 0
	/// and 5 clamp to the ends, but the icon is hidden on those stages.
	/// </summary>
	string[] m_kitSectionSymbolNames = new string[] { "filledTShirtIcon", "emptyTShirtIcon", "shortsIcon", "socksIcon" };

	PlayerModelReferences m_captainModelRefs;
	/// <summary>
	/// Kept across Show calls, so coming back to this screen resumes on the last stage reached.
	/// </summary>
	int m_wizardStageIndex;
	/// <summary>
	/// Set by HandlePatternIndexChanged and read by both Next and Prev to skip stage 2.
	/// </summary>
	bool skipSecondaryShirtColor;

	void Start()
	{
		m_kitPatternPickerView.PatternIndexChanged += HandlePatternIndexChanged;
	}

	void OnDestroy()
	{
		m_kitPatternPickerView.PatternIndexChanged -= HandlePatternIndexChanged;
	}

	public override void Show()
	{
		// The setup below only runs on the first Show. Later Shows keep the colors already picked.
		if(m_captainModelRefs == null)
		{
			m_captainModelRefs = MonoSingleton<SignUpManager>.Instance.CaptainModelRefs;

			if(m_captainModelRefs)
			{
				// Swaps the first body renderer's materials for the preview kit material plus its
				// existing second material, so the captain model wears the kit being edited.
				m_captainModelRefs.m_body_mesh_renderers[0].materials = new Material[] { m_kitPreviewManager.KitMat, m_captainModelRefs.m_body_mesh_renderers[0].materials[1] };
			}

			var shirtTime = UnityEngine.Random.value;
			var shirtSecondTime = UnityEngine.Random.value;

			// The first two values are random gradient times. They are reused below to color the
			// pattern thumbnails to match the seeded shirt.
			m_kitPreviewManager.Init(new List<float>(5) { shirtTime, shirtSecondTime, 0f, 1f, 1f });
			m_kitPatternPickerView.SetPatternThumbnailColors( m_kitPreviewManager.GetColourAtGradientTime( shirtTime ), m_kitPreviewManager.GetColourAtGradientTime( shirtSecondTime ) );
		}

		base.Show();
		SetupWizardStage( m_wizardStageIndex );
		MonoSingleton<SignUpManager>.Instance.PlayerCamera.enabled = true;
	}

	void SetupWizardStage( int stageIdx )
	{
		// Stage 0 shows only the pattern picker. Stages 1 to 4 show the preview, the symbol
		// container and the icon. Stage 5 swaps the icon for the number-color label.
		NGUITools.SetActiveSelf( m_kitPreviewManager.gameObject, stageIdx != 0 );
		NGUITools.SetActiveSelf( m_kitSectionSymbolContainer, stageIdx != 0 );
		NGUITools.SetActiveSelf( m_kitSectionSymbol.cachedGameObject, stageIdx != 0 && stageIdx != 5 );

		// this means it's number colors, so use the section label
		NGUITools.SetActiveSelf( m_kitSectionNumberColorLabel, stageIdx != 0 && stageIdx == 5 );

		NGUITools.SetActiveSelf( m_kitPatternPickerView.gameObject, stageIdx == 0 );

		m_kitSectionSymbol.spriteName = m_kitSectionSymbolNames[ Mathf.Clamp( stageIdx - 1, 0, m_kitSectionSymbolNames.Length - 1 ) ];
		MonoSingleton<SignUpManager>.Instance.SetTitle( m_kitSectionTitles[ stageIdx ] );
		// The stage number is cast straight to KitSection, so the enum order has to follow the
		// stage order.
		m_kitPreviewManager.CurrentKitEditingSection = ( KitPreviewManager.KitSection ) stageIdx;
	}

	public override void NextScreenRequested( Action HandleScreenProgression )
	{
		// Going past stage 5 lands on 6, which commits the kit below. The index goes back to 5, so
		// a later Show opens on stage 5.
		m_wizardStageIndex = Mathf.Clamp(m_wizardStageIndex + 1, 0, 6);

		// Stages 0 to 5 stay inside the wizard; only 6 reaches the commit branch.
		if (m_wizardStageIndex <= 5 )
		{
			// if this is a non shirt team, skip the shirt color stage.
			if ( m_wizardStageIndex == 2 && skipSecondaryShirtColor )
			{
				// From stage 1 with pattern 6 chosen, this lands on stage 3.
				++m_wizardStageIndex;
			}

			SetupWizardStage( m_wizardStageIndex );

			// Stage 5 turns the model 180 degrees.
			if( m_wizardStageIndex == 5 )
			{
				StartCoroutine( RotateModelTo( Quaternion.Euler( new Vector3( 0, 180, 0 ) ) ) );
			}

			// After the increment, this is true only when arriving at stage 1. It refreshes the
			// thumbnails with the current shirt colors.
			if ( m_wizardStageIndex < 2 )
			{
				m_kitPatternPickerView.SetPatternThumbnailColors(m_kitPreviewManager.ShirtColour, m_kitPreviewManager.ShirtSecondColour );
			}
		}
		else
		{
			// Drops back from 6 to 5 before the commit.
			m_wizardStageIndex = 5;

			// ensure that our section is set to clothing for red line next to socks
			m_kitPreviewManager.CurrentKitEditingSection = ( KitPreviewManager.KitSection ) m_wizardStageIndex;

			// rotate the model back for the subsequent screens.
			StartCoroutine( RotateModelTo( Quaternion.Euler( Vector3.zero ) ) );

			//Store KitManager Data
			KitManager.LoadKit( true, false, true, m_kitPreviewManager.ShirtColour, m_kitPreviewManager.ShirtSecondColour, m_kitPreviewManager.ShortsColour, m_kitPreviewManager.SocksColour, ( KitManager.KIT_PATTERN ) m_kitPatternPickerView.PatternIndex );

			var signupManager = MonoSingleton<SignUpManager>.Instance;
			// Colors are sent as their ToString text; the pattern index and slider values are sent
			// as-is.
			signupManager.AddTeamInitDetail( "kit",
				new Dictionary<string,object>()
				{
					{"shirtColor", m_kitPreviewManager.ShirtColour.ToString() },
					{"shirtSecondColor", m_kitPreviewManager.ShirtSecondColour.ToString() },
					{"shortsColor", m_kitPreviewManager.ShortsColour.ToString() },
					{"socksColor", m_kitPreviewManager.SocksColour.ToString() },
					{"numberColor", m_kitPreviewManager.NumberColour.ToString() },
					{"patternIndex", m_kitPatternPickerView.PatternIndex },
					{ "colorSliderValues", m_kitPreviewManager.ColorSliderValues }
				}
			 );

			// Invoked directly, without the null check that SignUpView does.
			HandleScreenProgression();
		}
	}
	
	public override void PrevScreenRequested( Action HandleScreenProgression )
	{
		// -1 means stepping back off the first stage, which leaves the screen.
		m_wizardStageIndex = Mathf.Clamp(m_wizardStageIndex - 1, -1, 5 );
		
		// don't go back to pattern index
		if ( m_wizardStageIndex >= 0 )
		{

			if( m_wizardStageIndex == 2 && skipSecondaryShirtColor )
			{
				// With pattern 6 chosen, moving back from stage 3 lands on stage 1.
				--m_wizardStageIndex;
			}

			SetupWizardStage( m_wizardStageIndex );

			if ( m_wizardStageIndex < 2 )
			{
				m_kitPatternPickerView.SetPatternThumbnailColors( m_kitPreviewManager.ShirtColour, m_kitPreviewManager.ShirtSecondColour );
			}
		}
		else
		{
			// Resetting to 0 makes a later Show open on the pattern picker.
			m_wizardStageIndex = 0;
			HandleScreenProgression();
		}

		// Turns the model back to face forward whenever the new stage is not 5, including on
		// leaving the screen.
		if ( m_wizardStageIndex != 5 &&  m_captainModelRefs.m_model_base_transform.localRotation != Quaternion.Euler( Vector3.zero ) )
		{
			StartCoroutine( RotateModelTo( Quaternion.Euler( Vector3.zero ) ) );
		}
	}

	/// <summary>
	/// Eases the model base from its current local rotation to the target over 0.5 seconds, timed
	/// with RealTime.deltaTime and a SineEaseOut curve.
	/// </summary>
	IEnumerator RotateModelTo( Quaternion targetRotation )
	{
		float timer = 0;
		var startRotation = m_captainModelRefs.m_model_base_transform.localRotation;

		while ( timer < 0.5f )
		{
			timer += RealTime.deltaTime;
			m_captainModelRefs.m_model_base_transform.localRotation = Quaternion.Lerp( startRotation, targetRotation, Helper.GetEaseProgress( EasingEquation.SineEaseOut, timer / 0.5f ) );
			// Yields once per frame until the 0.5 second timer runs out.
			yield return false;
		}
	}

	private void HandlePatternIndexChanged( Int32 currentPattern )
	{
		// Only pattern index 6 turns on skipping the secondary shirt color stage; any other index
		// turns it off.
		skipSecondaryShirtColor = ( currentPattern == 6 );
	}
}
