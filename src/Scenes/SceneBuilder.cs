using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What a scene file does in the editor, done in code: objects are built inactive, their serialized
/// fields set, and only then switched on, so Awake sees the fields set.
/// </summary>
public static class SceneBuilder {
	const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// A new object; a root is made inactive until the builder calls Activate.
	/// </summary>
	public static GameObject Create(string name, Transform parent = null) {
		GameObject go = new GameObject(name);
		if (parent == null) {
			go.SetActive(false);
		}
		else {
			go.transform.SetParent(parent, false);
		}
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component {
		return Create(name, parent).AddComponent<T>();
	}

	public static void Activate(params GameObject[] roots) {
		foreach (GameObject root in roots) {
			root.SetActive(true);
		}
	}

	/// <summary>
	/// Sets a serialized field, private ones too, as the inspector does.
	/// </summary>
	public static void Set(object target, string fieldName, object value) {
		FindField(target.GetType(), fieldName).SetValue(target, value);
	}

	public static object Get(object target, string fieldName) {
		return FindField(target.GetType(), fieldName).GetValue(target);
	}

	static FieldInfo FindField(Type type, string fieldName) {
		for (Type t = type; t != null; t = t.BaseType) {
			FieldInfo field = t.GetField(fieldName, FieldFlags | BindingFlags.DeclaredOnly);
			if (field != null) {
				return field;
			}
		}
		throw new MissingFieldException(type.Name, fieldName);
	}

	/// <summary>
	/// For every widget or GameObject field the view leaves unset, a child named after the field
	/// carrying that widget.
	/// </summary>
	public static void AutoWire(Component view) {
		for (Type t = view.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
			foreach (FieldInfo field in t.GetFields(FieldFlags | BindingFlags.DeclaredOnly)) {
				if (field.IsStatic || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)) {
					continue;
				}
				if (field.GetValue(view) as UnityEngine.Object != null) {
					continue;
				}
				if (field.FieldType == typeof(GameObject)) {
					field.SetValue(view, Create(field.Name, view.transform));
				}
				else if (IsWidget(field.FieldType)) {
					field.SetValue(view, Create(field.Name, view.transform).AddComponent(field.FieldType));
				}
			}
		}
	}

	static bool IsWidget(Type type) {
		return typeof(Component).IsAssignableFrom(type) && type.Namespace == null && type.Assembly == typeof(UILabel).Assembly;
	}

	public static UILabel Label(string name, Transform parent, string text = "") {
		UILabel label = Add<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	public static UIButton Button(string name, Transform parent, string text = "") {
		UIButton button = Add<UIButton>(name, parent);
		Label("Label", button.transform, text);
		return button;
	}

	/// <summary>
	/// The full-screen sprite that fades a scene in, and the collider that blocks touches meanwhile.
	/// </summary>
	public static void BuildBackgroundMask(Transform parent) {
		BackgroundMask mask = Add<BackgroundMask>("BackgroundMask", parent);
		UISprite sprite = mask.gameObject.AddComponent<UISprite>();
		sprite.color = Color.black;
		Set(mask, "m_bgSprite", sprite);
		Set(mask, "m_collider", mask.gameObject.AddComponent<BoxCollider2D>());
	}

	/// <summary>
	/// A tutorial state saved switched off, stored as done under its key.
	/// </summary>
	public static TutorialState State(string name, string key, Transform parent, params TutorialStep[] steps) {
		TutorialState state = Add<TutorialState>(name, parent);
		Set(state, "m_key", key);
		state.m_tutorial_steps = steps;
		state.gameObject.SetActive(false);
		return state;
	}

	public static TutorialStep Step(string title, string copy, TutorialCustomTrigger trigger = null, GameObject art = null) {
		TutorialStep step = new TutorialStep();
		step.default_title = title;
		step.default_copy = copy;
		step.trigger = trigger;
		step.art_panel = art;
		return step;
	}
}
