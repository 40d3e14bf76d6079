/*
 * Keeps a particle emitter glued to a balloon's transform while playing. Play starts tracking and
 * emission, and Stop halts both. Awake puts the particles on the "Player" sorting layer at order
 * 10 so they draw in that layer's order.
 */
using UnityEngine;

public class BalloonController : MonoBehaviour {

    private bool isPlaying;
    public ParticleEmitter particles;
    public Vector3 angleOffset;
    public Vector3 positionOffset;
    public Transform BalloonTransform;
    public Transform _cachedTransform;

    private float timer;

    
    void Awake()
    {
        _cachedTransform = transform;

        particles.GetComponent<ParticleRenderer>().sortingLayerName = "Player";
        particles.GetComponent<ParticleRenderer>().sortingOrder = 10;
    }

    bool isStoped;
    public void Play()
    {
        isPlaying = true;
        
        // Snaps to the balloon before emission starts, so the first particles do not spawn at the
        // old position.
        Update();
        particles.emit = true;
    }

    public void Stop()
    {
        // Repeated Stop calls are ignored once already stopped.
        if (!isPlaying) return;

        isPlaying = false;
        particles.emit = false;
        timer = 0;
    }

    void Update()
    {
        if (!isPlaying) return;
        
        // Copies world position and rotation, not scale, every frame while playing.
        _cachedTransform.position = BalloonTransform.position;
        _cachedTransform.rotation = BalloonTransform.rotation;
    }
}
