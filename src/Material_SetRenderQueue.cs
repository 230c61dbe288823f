/*
 * Adds queue_offset once, at start, to the render queue of this renderer's own material instance.
 */
using UnityEngine;

public class Material_SetRenderQueue : MonoBehaviour 
{
    public int queue_offset = 0; 
    
    private void Start () 
    {
        renderer.material.renderQueue += queue_offset;    
    }
}
