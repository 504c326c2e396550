/*
 * Plays the ParticleSystem on the same object when Emit is called; does nothing if Start found
 * none.
 */
using UnityEngine;

public class TestParticlHill : MonoBehaviour
{
    private ParticleSystem particle;

    void Start()
    {
        particle = GetComponent<ParticleSystem>();
    }

    public void Emit()
    {
        if (particle != null)
        {
            particle.Play();
        }
    }
}
