/*
 * Shows a player's fitness by replacing the plinth renderer's second material with the one at the
 * fitness value's index; Renderer.materials hands back a copy of the array, so it is assigned
 * back.
 */
using UnityEngine;

public class Plinth : MonoBehaviour
{
    [SerializeField] private MeshRenderer m_plinthRenderer;
    [SerializeField] private Material[]m_fitnessMaterials;

    public void SetFitness(Player.FitnessState fitness)
    {
        if(m_plinthRenderer)
        {
            Material[]mats = m_plinthRenderer.materials;
            mats[1] = m_fitnessMaterials[(int)fitness];
            m_plinthRenderer.materials = mats;
        }
    }
}
