/*
 * Each frame, measures the trigger object's offset from an origin, either the host's position or a
 * fixed point. It then moves a second object to the local position of the first condition whose x,
 * y and z tests all pass, or to the default position if none pass. Conditions are checked in list
 * order, so an earlier match takes priority over later ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Each axis is compared against the matching component of m_condition_position, and ALWAYS makes
/// that axis pass regardless of value.
/// </summary>
[Serializable]
public class ConditionalPositionerConditions {
    public Vector3 m_condition_position;
    public BOOLEAN_CONDITIONS m_x_axis = BOOLEAN_CONDITIONS.ALWAYS;
    public BOOLEAN_CONDITIONS m_y_axis = BOOLEAN_CONDITIONS.ALWAYS;
    public BOOLEAN_CONDITIONS m_z_axis = BOOLEAN_CONDITIONS.ALWAYS;

    public Vector3 m_active_position;
}

public class ConditionalPositioner : MonoBehaviour {

	public Transform m_trigger_object;
    public Transform m_conditional_position_object;
    public Vector3 m_overridden_origin;
    public bool m_use_host_position_as_origin = true;

    public List<ConditionalPositionerConditions> m_conditions;
    public Vector3 m_default_position;

    private Transform m_transform;

	// Use this for initialization
	void Start () {
        m_transform = this.transform;
	}
	
	// Update is called once per frame
	void Update () {

        // If either transform is unassigned, the positioned object keeps whatever position it last
        // had.
        if (m_trigger_object == null || m_conditional_position_object == null)
            return;

        // Example: with the trigger at (3,0,0) and the host at (1,0,0), delta is (2,0,0), so a
        // condition of x GREATER_THAN 1 with y and z set to ALWAYS matches.
        Vector3 delta = m_trigger_object.position - (m_use_host_position_as_origin ? m_transform.position : m_overridden_origin);

        foreach(ConditionalPositionerConditions condition in m_conditions) {

            if (TestBooleanCondition(delta.x, condition.m_condition_position.x, condition.m_x_axis) &&
                TestBooleanCondition(delta.y, condition.m_condition_position.y, condition.m_y_axis) &&
                TestBooleanCondition(delta.z, condition.m_condition_position.z, condition.m_z_axis)) {
                m_conditional_position_object.localPosition = condition.m_active_position;
                return;
            }
        }

        m_conditional_position_object.localPosition = m_default_position;
	}

    /// <summary>
    /// An equal value fails both GREATER_THAN and LESS_THAN, so a trigger sitting exactly on the
    /// threshold matches neither.
    /// </summary>
    public bool TestBooleanCondition(float trigger_val, float condition_val, BOOLEAN_CONDITIONS condition) {
        if (condition == BOOLEAN_CONDITIONS.ALWAYS ||
            condition == BOOLEAN_CONDITIONS.GREATER_THAN && trigger_val > condition_val ||
            condition == BOOLEAN_CONDITIONS.LESS_THAN && trigger_val < condition_val) {

            return true;
        }

        return false;
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.red;
        // This reads transform directly rather than m_transform, because gizmos also draw in the
        // editor before Start has cached it.
        Gizmos.DrawSphere(m_use_host_position_as_origin ? transform.position : m_overridden_origin, 0.05f);
    }
}
