/*
 * Pooled star effect that spins, shrinks and slows down each frame until it removes itself.
 */
using UnityEngine;

public class StarParticle : Token {

    public static TokenMgr<StarParticle> Manager = null;
	
    public static StarParticle Create(float posX, float posY, float dir = 0, float speed  = 0)
    {
        if (Manager == null)
        {
            Manager = new TokenMgr<StarParticle>("Effect/StarParticle", 256);
        }
        return StarParticle.Manager.Launch(posX, posY, dir, speed);
    }

    void Update() {
        
        // The scale falls 5% per frame, so from 1 it reaches 0.01 after about 90 frames.
        Scale *= 0.95f;
        Rotate(15);
        Velocity *= 0.8f;
        if (Scale <= 0.01f) { Remove(); }
    }

}
