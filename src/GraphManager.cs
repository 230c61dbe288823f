/*
 * Plots AnimationCurves as dotted lines of particles, with an x and a y axis, a vertical cursor
 * line and a translucent quad spanning two cursor positions. CreateComponents builds the particle
 * systems and the quad, either from Start or from the first CreateParticles call. While
 * m_display_graph is true, each curve change made through this class rebuilds the whole particle
 * array with CreateParticles. Curve x values from 0 to m_x_range are spread over m_width world
 * units, and curve values are scaled by m_height / m_y_range. Curves added by name can later be
 * shifted, stretched or sampled by that name.
 */
using UnityEngine;
using System.Collections.Generic;

public class GraphManager : MonoBehaviour
{
#region Data structures
	/// <summary>
	/// Plotting settings for one curve; the curve is sampled at (x - m_x_offset) / m_x_scale.
	/// </summary>
	[System.Serializable]
	public class CurveSetup
	{
		public AnimationCurve m_curve;
		public float m_x_offset;
		public float m_y_offset;
		public Color m_colour = Color.white;
		public float m_x_scale = 1.0f;
		public float m_y_scale = 1.0f;
	}
#endregion

#region Class variables
	[SerializeField]
	private bool m_display_graph = true;

	public bool DisplayingGraph
	{
		get
		{
			return m_display_graph;
		}
	}

	public Material m_graph_material;

	private ParticleSystem m_particleSystem;
	private ParticleSystem m_cursorSystem;

	//Axis info
	public float m_height = 2.0f;
	public float m_width = 3.0f;	
	public float m_y_range = 1.0f;
	public float m_x_range = 1.0f;
	public int m_line_resolution = 20;

	[SerializeField]
	private List<CurveSetup> m_curves;

	/// <summary>
	/// Name lookup for curves. Only AddCurveReference fills it, so curves that start in m_curves
	/// have no name and the name-based setters cannot reach them.
	/// </summary>
	private Dictionary<string, CurveSetup> m_curve_name_relations;

	//Cursor info
	public float m_cursor_progress;

	//Particle storage
	private ParticleSystem.Particle[] particles;
	private ParticleSystem.Particle[] cursor_particles;

	//Spanning Quad
	private Transform m_spanning_quad;
	private Material m_span_quad_material;
#endregion

#region Unity functions
	/// <summary>
	/// With m_display_graph off nothing is built here, so SetCursorProgress has no cursor system or
	/// quad to drive until CreateParticles has run.
	/// </summary>
	void Start()
	{
		if (m_curve_name_relations == null)
		{
			m_curve_name_relations = new Dictionary<string, CurveSetup>();
		}

		if (m_display_graph)
		{
			if (m_particleSystem == null)
				CreateComponents();

			CreateParticles();
		}
	}
#endregion

#region Class functions
	/// <summary>
	/// Neither particle system emits by itself; their particles are written directly with
	/// SetParticles. The cursor has its own child system, which SetCursorProgress redraws without
	/// touching the curve particles.
	/// </summary>
	void CreateComponents()
	{
		m_particleSystem = gameObject.AddComponent<ParticleSystem>();
		m_particleSystem.enableEmission = false;
		m_particleSystem.time = m_particleSystem.duration;
		m_particleSystem.loop = false;
		m_particleSystem.playOnAwake = false;

		m_particleSystem.renderer.material = m_graph_material;

		//Cursor
		GameObject cursor = new GameObject("Cursor");
		cursor.layer = gameObject.layer;
		cursor.transform.parent = transform;
		cursor.transform.localPosition = Vector3.zero;
		cursor.transform.localRotation = Quaternion.identity;
		m_cursorSystem = cursor.AddComponent<ParticleSystem>();
		m_cursorSystem.enableEmission = false;
		m_cursorSystem.time = m_cursorSystem.duration;
		m_cursorSystem.loop = false;
		m_cursorSystem.playOnAwake = false;

		m_cursorSystem.renderer.material = m_graph_material;

		//Set up the spanning quad
		GameObject span_quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
		span_quad.layer = gameObject.layer;
		m_span_quad_material = new Material(Shader.Find("Transparent/Diffuse"));
		span_quad.renderer.material = m_span_quad_material;
		m_span_quad_material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 0.5f));
		m_spanning_quad = span_quad.transform;
		m_spanning_quad.parent = transform;
		m_spanning_quad.localRotation = Quaternion.identity;
		m_spanning_quad.localPosition = Vector3.zero;
		span_quad.SetActive(false);
	}

	/// <summary>
	/// The setup is appended to m_curves before Dictionary.Add runs, and Add throws if curve_name
	/// is already registered.
	/// </summary>
	public void AddCurveReference(AnimationCurve curve, string curve_name, Color colour, float x_scale = 1, float y_scale = 1, float x_offset = 0, float y_offset = 0)
	{
		//Restore the relations dictionary if it's broken
		if (m_curve_name_relations == null)
		{
			m_curve_name_relations = new Dictionary<string, CurveSetup>();
		}

		CurveSetup setup = new CurveSetup()
		{
			m_curve = curve,
			m_colour = colour,
			m_x_scale = x_scale,
			m_y_scale = y_scale,
			m_x_offset = x_offset,
			m_y_offset = y_offset
		};

		m_curves.Add(setup);
		m_curve_name_relations.Add(curve_name, setup);

		if (m_display_graph)
			CreateParticles();
	}

	public void SetGraphAxisWorldLength(float width, float height)
	{
		m_width = width;
		m_height = height;
	}

	public void SetGraphAxisUnitRange(float x_axis_range, float y_axis_range)
	{
		m_x_range = x_axis_range;
		m_y_range = y_axis_range;
	}

	/// <summary>
	/// Rebuilds one array holding the x-axis dots, then the y-axis dots, then layer_resolution dots
	/// per curve in m_curves order. With m_width 3, m_height 2 and m_line_resolution 20 there are
	/// 60 x dots and 40 y dots, 0.05 units apart, plus 100 dots per curve, so two curves give 300
	/// particles.
	/// </summary>
	void CreateParticles()
	{
		ParticleSystem.Particle p;
		//The spatial resolution is decided by m_width and the line resolution
		int axis_x_resolution = (int)(m_width * m_line_resolution);
		//The spatial resolution is decided by m_height and the line resolution
		int axis_y_resolution = (int)(m_height * m_line_resolution);
		//The layer resolution is x_res + y_res
		int layer_resolution = (axis_x_resolution + axis_y_resolution);

		particles = new ParticleSystem.Particle[axis_x_resolution + axis_y_resolution + (layer_resolution * m_curves.Count)];

		int index = 0;

		float fill_amount = (1.0f / m_line_resolution);

		for (int i = 0; i < axis_x_resolution; i++)
		{
			p = new ParticleSystem.Particle();
			p.position = new Vector3(i * fill_amount, 0, 0);
			p.color = Color.white;
			p.size = 0.1f;
			particles[i] = p;
		}

		index += axis_x_resolution;

		for (int i = 0; i < axis_y_resolution; i++)
		{
			p = new ParticleSystem.Particle();
			p.position = new Vector3(0, i * fill_amount, 0);
			p.color = Color.white;
			p.size = 0.1f;
			particles[index + i] = p;
		}

		index += axis_y_resolution;

		fill_amount = 1.0f / layer_resolution;

		float y_convert = (m_height / m_y_range);

		foreach (CurveSetup setup in m_curves)
		{
			// Sample i lies at x = i / layer_resolution * m_x_range in curve units and is drawn at
			// i / layer_resolution * m_width, so the last sample stops one step short of the axis
			// end. With m_x_offset 0.5 and m_x_scale 2, an xval of 0.9 evaluates the curve at 0.2,
			// and the result is multiplied by y_convert.
			for (int i = 0; i < layer_resolution; i++)
			{
				//Get the values between 0,x/y
				float xval = (float)i / (float)layer_resolution * m_x_range;
				//Shift the value over by the offset
				float shifted_xval = ((xval) - setup.m_x_offset) / setup.m_x_scale;

				p = new ParticleSystem.Particle();
				p.position = new Vector3(((float)i / (float)layer_resolution) * m_width, setup.m_curve.Evaluate(shifted_xval) * y_convert, 0f);
				p.color = setup.m_colour;
				p.size = 0.1f;
				particles[index + i] = p;
			}

			index += layer_resolution;
		}

		if (m_particleSystem == null)
			CreateComponents();

		m_particleSystem.SetParticles(particles, particles.Length);
	}

	/// <summary>
	/// Both arguments are in curve x units and are converted by m_width / m_x_range. Width 3 and
	/// range 1.5 give a factor of 2, so progress 0.6 draws the line at 1.2. Any negative span base,
	/// including the default -1, hides the quad.
	/// </summary>
	public void SetCursorProgress(float cursor_progress, float cursor_span_base = -1f)
	{
		float graph_width_conversion = m_width/m_x_range;

		float cursor_pos = cursor_progress * graph_width_conversion;
		float cursor_span_pos = cursor_span_base * graph_width_conversion;

		ParticleSystem.Particle p;
		//The spatial resolution is decided by m_height and the line resolution
		int axis_y_resolution = (int)(m_height * m_line_resolution);

		cursor_particles = new ParticleSystem.Particle[axis_y_resolution];

		float fill_amount = (1.0f / m_line_resolution);

		//Only need to do a moving line of the y-res
		for (int i = 0; i < axis_y_resolution; i++)
		{
			p = new ParticleSystem.Particle();

			p.position = new Vector3(cursor_pos, i * fill_amount, 0);
			p.color = Color.white;
			p.size = 0.075f;

			cursor_particles[i] = p;
		}

		m_cursorSystem.SetParticles(cursor_particles, cursor_particles.Length);

		//Also control the spanning quad
		if (cursor_span_pos >= 0)
		{
			m_spanning_quad.gameObject.SetActive(true);

			//Get the center of the pos points
			m_spanning_quad.localPosition = new Vector3((cursor_pos + cursor_span_pos) / 2, m_height/2, 0f);

			m_spanning_quad.localScale = new Vector3(Mathf.Abs(cursor_pos - cursor_span_pos), m_height, 1f);
		}
		else
		{
			m_spanning_quad.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// An unknown name throws KeyNotFoundException. The offset is stored either way, but the plot
	/// is rebuilt only while m_display_graph is true.
	/// </summary>
	public void SetCurveOffsetX(string curve_name, float x_offset)
	{
		m_curve_name_relations[curve_name].m_x_offset = x_offset;

		if (m_display_graph)
			CreateParticles();
	}

	public void SetCurveScaleX(string curve_name, float x_scale)
	{
		m_curve_name_relations[curve_name].m_x_scale = x_scale;

		if (m_display_graph)
			CreateParticles();
	}

	/// <summary>
	/// Uses the same shifted x as the plot, so the result is the curve value before the m_height /
	/// m_y_range conversion.
	/// </summary>
	public float GetCurveValue(string curve_name, float time)
	{
		CurveSetup setup = m_curve_name_relations[curve_name];
		return setup.m_curve.Evaluate((time - setup.m_x_offset) / setup.m_x_scale);
	}
#endregion
}
