/*
 * Shows one player's match model in front of a preview camera with that player's kit texture,
 * shirt number and number colour. Init destroys any previous model, waits a second, loads and sets
 * up the new one, swaps the spinner for the preview texture and reports the model through the
 * callback. OnDisable reverses this and cancels a pending load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerPreviewView : MonoBehaviour
{
	[SerializeField] private Camera m_previewCam;
	[SerializeField] private GameObject m_previewTexture;
	[SerializeField] private GameObject m_spinner;
	[SerializeField] private Color m_cameraBGColor;

	private PlayerModelReferences m_playerModelRefs;

	public IEnumerator Init( Player p, Texture2D kitTex, Color kitNumberColor, Action<PlayerModelReferences> modelLoaded = null ) 
	{
		// Removing the old model first means repeated Init calls leave only one preview model.
		if( m_playerModelRefs != null )
		{
			Destroy( m_playerModelRefs.gameObject );
		}

		// Loading starts one second after the call, so disabling the view before then cancels it
		// through StopAllCoroutines.
		yield return new WaitForSeconds( 1.0f );

		m_playerModelRefs = PlayerManager.LoadMatchPlayer( p.PlayerModelID );

        if( kitTex != null )
        {
            // The kit, number texture and number colour all go on the first material of the first
            // body renderer.
            m_playerModelRefs.m_body_mesh_renderers[0].materials[0].mainTexture = kitTex;
        }

		m_playerModelRefs.m_body_mesh_renderers[0].materials[0].SetTexture( "_Number", KitManager.LoadKitNumber(p.TeamIndex) );
		m_playerModelRefs.m_body_mesh_renderers[0].materials[0].SetColor( "_NumberC", kitNumberColor);


		// With colliders off and a kinematic rigidbody, physics cannot move the model away from
		// the camera.
		m_playerModelRefs.SetColliders( PlayerModelReferences.COLLIDER_STATE.DISABLED );
		m_playerModelRefs.m_head_camera.enabled = false;
		m_playerModelRefs.m_model_rigidbody.isKinematic = true;
		m_playerModelRefs.m_model_base_transform.parent = m_previewCam.transform;
		Vector3 localPos = m_playerModelRefs.m_model_base_transform.localPosition;
		// Zeroing local x centres the model on the camera axis, while the prefab's height and
		// depth are kept.
		m_playerModelRefs.m_model_base_transform.localPosition = new Vector3( 0, localPos.y, localPos.z );
		m_playerModelRefs.m_model_base_transform.Rotate( new Vector3( 0, 180, 0 ) );

        m_previewCam.backgroundColor = m_cameraBGColor;

		NGUITools.SetActiveSelf( m_spinner, false );
		NGUITools.SetActiveSelf( m_previewTexture, true );
		m_previewCam.gameObject.SetActive( true );

		if( modelLoaded != null ) 
		{
			modelLoaded(m_playerModelRefs);
		}
	}

	/// <summary>
	/// Restores the spinner-visible state that Init expects to replace next time.
	/// </summary>
	public void OnDisable() 
	{
        if(m_previewCam)
            m_previewCam.gameObject.SetActive(false);
        if (m_previewTexture)
		    NGUITools.SetActiveSelf( m_previewTexture, false );
        if (m_spinner)
		    NGUITools.SetActiveSelf( m_spinner, true );

		if( m_playerModelRefs != null )
		{
			Destroy( m_playerModelRefs.gameObject );
		}

		StopAllCoroutines();
		Resources.UnloadUnusedAssets();
	}

    public void PlayCelebrationAnim()
    {
        // Needs a model loaded by Init; a model without this clip is left unchanged.
        if (m_playerModelRefs.m_animation.GetClip("reaction_celebrate_2") != null)
            m_playerModelRefs.m_animation.CrossFade("reaction_celebrate_2");
    }
}
