/*
 * Cubic Bézier curve with four control points. It keeps a 50-entry arc-length table so points can
 * be looked up by distance along the curve. The table is rebuilt when the points differ from the
 * snapshot taken at the last build. GetPointAtDistance binary-searches the table and interpolates
 * within one segment to get the curve parameter. The file also handles JSON save and load,
 * mirroring in z, and gizmo drawing.
 */
using UnityEngine;
using Boomlagoon.JSON;

[System.Serializable]
public class Bezier 
{
	public Vector3 p0;
	public Vector3 p1;
	public Vector3 p2;
	public Vector3 p3;

	/// <summary>
	/// Snapshot of p0–p3 at the last UpdateCurve. IsUpToDate compares against it, and any change to
	/// a point marks the table stale.
	/// </summary>
	private Vector3 c0;
	private Vector3 c1;
	private Vector3 c2;
	private Vector3 c3;

	private float m_length;
	private CurveDataPoint[] m_data_points;
	
	private const int NUM_SAMPLE_ITERATIONS = 50;
	private const int GIZMO_CURVE_ITERATIONS = 50;
	
	/// <summary>
	/// Stays forward until UpdateCurve first runs.
	/// </summary>
	[SerializeField] Vector3 m_outro_direction = Vector3.forward;

	bool IsUpToDate 
	{
		get
		{
			return p0.Equals(c0) && p1.Equals(c1) && p2.Equals(c2) && p3.Equals(c3);
		}
	}

	/// <summary>
	/// Only refreshed by UpdateCurve, so after editing points it is stale until the length or a
	/// point by distance is queried.
	/// </summary>
	public Vector3 EndDirection { get { return m_outro_direction; } }

	// default constructor
	public Bezier ()
	{}

	// constructor with explicit points 
	public Bezier (Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
	{
		p0 = v0;
		p1 = v1;
		p2 = v2;
		p3 = v3;
	}

	public float GetLength()
	{
		if (!IsUpToDate) 
		{
			UpdateCurve();
		}

		return m_length;
	}

	public void UpdateCurve()
	{
		c0 = p0;
		c1 = p1;
		c2 = p2;
		c3 = p3;

		float distance = 0f;
		float t = 0;

		Vector3 prevPt = p0;

		m_data_points = new CurveDataPoint[NUM_SAMPLE_ITERATIONS];
		m_data_points [0].m_distance = 0.0f;
		m_data_points [0].m_progression = 0.0f;

		for(int i = 1; i < NUM_SAMPLE_ITERATIONS; i++) 
		{
			// t = i/49, so the length is the sum of 49 chord lengths, which approximates the true
			// arc length from below.
			t = (float)i / (float)(NUM_SAMPLE_ITERATIONS - 1);
			Vector3 pointXs = GetPointAtTime(t);
			distance += (pointXs - prevPt).magnitude;
			
			m_data_points[i].m_distance = distance;
			m_data_points[i].m_progression = t;

			// The end direction is that of the last chord, from t = 48/49 to t = 1.
			if(i == NUM_SAMPLE_ITERATIONS - 1) { m_outro_direction = (pointXs - prevPt).normalized; }
			prevPt = pointXs;
		}

		m_length = distance;
	}

	public Vector3 GetPointAtTime(float t)
	{
		float oneMinusT = 1.0f - t;
		float tSquared = t * t;
		float oneMinusTSquared = oneMinusT * oneMinusT;

		float oneMinusTCubed = oneMinusTSquared * oneMinusT;
		float tCubed = tSquared * t;

		// Bernstein weights; at t = 0.5 they are 0.125, 0.375, 0.375 and 0.125.
		Vector3 sum = (oneMinusTCubed * p0) + (3.0f * oneMinusTSquared * t * p1) + (3.0f * oneMinusT * tSquared * p2) + (tCubed * p3);

		return sum;
	}
	
	public Vector3 GetPointAtDistance(float distance)
	{
		float progression = ProgressionAtDistance(distance);
		return GetPointAtTime(progression);
	}

	private float ProgressionAtDistance(float distance, int start_idx = 0, int end_idx = -1, int count = 0)
	{
		// Halving the index range 0..49 reaches adjacent entries in about seven calls. On the 16th
		// call the editor is paused and 0 is returned.
		count++;
		if(count > 15) 
		{ 
			Debug.LogWarning("This recursive loop is getting a bit carried away with itself..."); 
			Debug.Break();
			return 0;
		}

		if (!IsUpToDate || m_data_points == null) 
		{
			// if the curve is deformed, update the position/length reference points
			UpdateCurve();
		}

		if (end_idx == -1) 
		{
			end_idx = m_data_points.Length - 1;
		}

		// recursively break the array down in half until the two surrounding points are found
		if (end_idx - start_idx > 1) 
		{
			// For the range 0..49 the middle is index 24; distances below its entry keep the lower
			// half.
			int mid_idx = Mathf.FloorToInt(((float)(end_idx + start_idx)) / 2.0f);
			if (distance < m_data_points [mid_idx].m_distance) 
			{
				end_idx = mid_idx;
			} 
			else 
			{
				start_idx = mid_idx;
			}
			
			return ProgressionAtDistance(distance, start_idx, end_idx, count);
		}
		
		// Technically the following math is only exactly correct if we assume that the curve is a straight line between the data points...
		// Otherwise, this is an approximation. However, this should work fine.
		// percent distance between N and N+1 instances of distance
		float e = (distance - m_data_points [start_idx].m_distance) / (m_data_points [end_idx].m_distance - m_data_points [start_idx].m_distance);

		// return corresponding t value
		return m_data_points[start_idx].m_progression + e * (m_data_points[end_idx].m_progression - m_data_points[start_idx].m_progression);
	}

	// JSON Saving
	public JSONValue ToJSON()
	{
		JSONObject bezier_json = new JSONObject();
		bezier_json["p0"] = p0.ToJSON();
		bezier_json["p1"] = p1.ToJSON();
		bezier_json["p2"] = p2.ToJSON();
		bezier_json["p3"] = p3.ToJSON();
		return new JSONValue(bezier_json);
	}

	// JSON Loading
	public void ImportJSON(JSONValue json_val)
	{
		// The cache is not touched here; the next length or distance query sees changed points and
		// rebuilds the table.
		JSONObject bezier = json_val.Obj;
		p0 = bezier ["p0"].ToVector3 ();
		p1 = bezier ["p1"].ToVector3 ();
		p2 = bezier ["p2"].ToVector3 ();
		p3 = bezier ["p3"].ToVector3 ();
	}

	public void MirrorSetup()
	{
		// Negates z on every control point, mirroring the curve across the XY plane.
		p0.Scale (new Vector3 (1.0f, 1.0f, -1.0f));
		p1.Scale (new Vector3 (1.0f, 1.0f, -1.0f));
		p2.Scale (new Vector3 (1.0f, 1.0f, -1.0f));
		p3.Scale (new Vector3 (1.0f, 1.0f, -1.0f));
	}

	public void DrawGizmoCurve()
	{
		Vector3 lastPt = p0;

		Gizmos.color = Color.white;

		Vector3 curPt;
		
		for (int step = 1; step < GIZMO_CURVE_ITERATIONS; step++) 
		{
			// Uses the same 49 parameter steps as the length table.
			curPt = GetPointAtTime((float)(step) / (float)(GIZMO_CURVE_ITERATIONS - 1));
			
			Gizmos.DrawLine(lastPt, curPt);
			
			lastPt = curPt;
		}
	}

	public void DrawGizmoHandles()
	{
		Gizmos.color = Color.red;
		// Draws each end's tangent handle to its neighbouring control point.
		Gizmos.DrawLine (p0, p1);
		Gizmos.DrawLine (p2, p3);
	}
}
