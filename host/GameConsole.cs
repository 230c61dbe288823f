using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The device around the game: starts the engine on a data folder, runs frames, and carries out the
/// console's commands (touches, typing, device events). Tests drive the game through it in-process.
/// </summary>
public class GameConsole {
	readonly Action<string> m_output;

	public bool HasQuit { get; private set; }

	public GameConsole(string dataPath, bool network = true, Action<string> output = null) {
		m_output = output ?? (s => { });
		Engine.Reset(dataPath);
		Engine.Log = (message, type) => m_output(message);
		Engine.SetNetwork(network);
		SceneList.RegisterAll();
	}

	/// <summary>
	/// Loads the first scene and runs its first second.
	/// </summary>
	public void Begin(string scene = "Init") {
		Application.LoadLevel(scene);
		Engine.Run(1f);
	}

	/// <summary>
	/// Carries out one command line, then runs a second of frames (wait runs its own).
	/// </summary>
	public void Do(string line) {
		string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		string arg = words.Length > 1 ? words[1] : null;
		switch (words[0]) {
			case "screen":
				m_output(Screen());
				return;
			case "tap":
				GameObject target = Find(arg);
				if (target != null) {
					target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}
				break;
			case "type":
				GameObject field = Find(arg);
				UIInput input = field != null ? field.GetComponent<UIInput>() : null;
				if (input != null) {
					input.value = words.Length > 2 ? words[2] : string.Empty;
					input.Submit();
				}
				break;
			case "drag":
				GameObject from = Find(arg);
				GameObject to = from != null && words.Length > 2 ? Find(words[2]) : null;
				if (to != null) {
					UICamera.SimulateDragAndDrop(from, to);
				}
				break;
			case "slide":
				GameObject sliderObject = Find(arg);
				UIProgressBar slider = sliderObject != null ? sliderObject.GetComponent<UIProgressBar>() : null;
				if (slider != null && words.Length > 2) {
					slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
				}
				break;
			case "press":
				GameObject held = Find(arg);
				if (held != null) {
					held.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
					Engine.Run(words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0f);
					held.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				}
				break;
			case "flick":
				string[] values = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (values.Length < 6) {
					m_output("flick X1 Y1 X2 Y2 SECONDS");
					return;
				}
				Flick(new Vector2(Number(values[1]), Number(values[2])), new Vector2(Number(values[3]), Number(values[4])), Number(values[5]));
				break;
			case "wait":
				Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				return;
			case "network":
				Engine.SetNetwork(arg != "off");
				break;
			case "key":
				KeyCode key;
				if (!Enum.TryParse(arg, true, out key)) {
					m_output("unknown key: " + arg);
					return;
				}
				Engine.PressKey(key);
				break;
			case "pause":
				Engine.Pause(true);
				break;
			case "resume":
				Engine.Pause(false);
				break;
			case "quit":
				Engine.Quit();
				HasQuit = true;
				return;
			default:
				m_output("unknown command: " + words[0]);
				return;
		}
		Engine.Run(1f);
	}

	/// <summary>
	/// A touch swipe in screen pixels over the frames of its duration: Began at the start, Moved
	/// along the straight line, Ended at the end (one touch a frame).
	/// </summary>
	public void Flick(Vector2 from, Vector2 to, float seconds) {
		int frames = Math.Max(2, (int)Math.Round(seconds * 60f));
		for (int i = 0; i < frames; i++) {
			TouchPhase phase = i == 0 ? TouchPhase.Began : i == frames - 1 ? TouchPhase.Ended : TouchPhase.Moved;
			Engine.Touch(Vector2.Lerp(from, to, (float)i / (frames - 1)), phase);
		}
		Engine.Run(frames / 60f);
	}

	static float Number(string text) {
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Every active label's and animated text's text, and every active button, toggle, input and
	/// slider, with its path.
	/// </summary>
	public string Screen() {
		List<string> lines = new List<string>();
		foreach (GameObject go in Engine.AllObjects<GameObject>()) {
			if (!go.activeInHierarchy) {
				continue;
			}
			string path = PathOf(go.transform);
			UILabel label = go.GetComponent<UILabel>();
			if (label != null) {
				lines.Add("label   " + path + ": " + label.text);
			}
			UIButton button = go.GetComponent<UIButton>();
			if (button != null) {
				lines.Add("button  " + path + (button.isEnabled ? string.Empty : " (disabled)"));
			}
			UIToggle toggle = go.GetComponent<UIToggle>();
			if (toggle != null) {
				lines.Add("toggle  " + path + ": " + (toggle.value ? "on" : "off"));
			}
			UIInput input = go.GetComponent<UIInput>();
			if (input != null) {
				lines.Add("input   " + path + ": " + input.value);
			}
			UIProgressBar slider = go.GetComponent<UIProgressBar>();
			if (slider != null) {
				lines.Add("slider  " + path + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
			}
			EffectManager effect = go.GetComponent<EffectManager>();
			if (effect != null && effect.Text.Length > 0) {
				lines.Add("text    " + path + ": " + effect.Text);
			}
		}
		return string.Join("\n", lines);
	}

	/// <summary>
	/// A GameObject by its hierarchy path or its unique name; active ones first. PATH#N takes the
	/// Nth of the objects on that path (a list's rows share one), in the order `screen` prints them.
	/// </summary>
	public GameObject Find(string pathOrName) {
		int nth;
		int hash = pathOrName.LastIndexOf('#');
		if (hash > 0 && int.TryParse(pathOrName.Substring(hash + 1), out nth) && nth > 0) {
			pathOrName = pathOrName.Substring(0, hash);
		}
		else {
			nth = 1;
		}
		List<GameObject> matches = Engine.AllObjects<GameObject>()
			.Where(go => PathOf(go.transform) == pathOrName || go.name == pathOrName)
			.OrderBy(go => go.activeInHierarchy ? 0 : 1)
			.ToList();
		if (matches.Count == 0) {
			m_output("not found: " + pathOrName);
			return null;
		}
		if (!matches[0].activeInHierarchy) {
			m_output("not active: " + pathOrName);
			return null;
		}
		if (nth > 1) {
			matches = matches.Where(go => go.activeInHierarchy).ToList();
			if (nth > matches.Count) {
				m_output("not found: " + pathOrName + "#" + nth);
				return null;
			}
			return matches[nth - 1];
		}
		return matches[0];
	}

	public static string PathOf(Transform t) {
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}
}
