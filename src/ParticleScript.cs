/*
 * Wraps the ParticleSystem on the same GameObject, stopping it and clearing isActive on Awake so
 * it starts idle.
 */
using UnityEngine;

public class ParticleScript : MonoBehaviour
{
    

    void Awake()
    {
        ps = GetComponent<ParticleSystem>();
        Ps.Stop();
        isActive = false;
    }

    public bool isActive
    {
        get
        {
            return isactive;
        }

        set
        {
            isactive = value;
        }
    }

    public ParticleSystem Ps
    {
        get
        {
            return ps;
        }
    }
    private ParticleSystem ps;
    private bool isactive;
}
