/*
 * Serializable data for one tutorial step: title and copy text with their dynamic keys, optional
 * UI or 3D targets, a custom trigger and an art panel.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TutorialStep {

	public string dynamic_copy_key;
	[TextAreaAttribute(3, 10)]
	public string default_copy;

	public string dynamic_title_key;
	public string default_title = "DEFAULT TITLE";

	public UIWidget target_widget;
	public UIButton target_button;
	public Renderer target_3D_object;
	public TutorialCustomTrigger trigger;
	public GameObject art_panel;

	public Action OnComplete { get; set; }
}
