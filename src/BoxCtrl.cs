/*
 * Animates the alpha of the object's SpriteRenderer: the public methods choose an effect and its
 * speed, and Update applies it each frame until the effect ends and effectType returns to etNone.
 * Awake must run first, since every method reads the cached renderer. SetAlpha, and IncAlpha while
 * alpha is below 1, set alpha directly and cancel any running effect.
 */
using UnityEngine;

public class BoxCtrl : MonoBehaviour {

    enum EffectType{etNone, etFadeIn, etFadeOut, etFlashing};

    const float defEffSpeed = 0.5f;

    EffectType effectType;
    SpriteRenderer spRend;
    float effectSpeed;
    float effStopTime;
    float effAlphaValue;


	// Use this for initialization
	void Awake () {
        spRend = GetComponent<SpriteRenderer>();	
	}
	
	// Update is called once per frame
	void Update () {
	    switch(effectType)
        {
            case EffectType.etFadeIn:
                // Alpha rises by speed per second, so at the default 0.5 a fade from 0 takes about
                // 2 seconds; the effect stops on the first frame alpha reaches 1.
                if (spRend.color.a < 1)
                    spRend.color = new Color(spRend.color.r, spRend.color.g, spRend.color.b, spRend.color.a + effectSpeed * Time.deltaTime);
                else
                    effectType = EffectType.etNone;
                break;

            case EffectType.etFadeOut:
                if (spRend.color.a > 0)
                    spRend.color = new Color(spRend.color.r, spRend.color.g, spRend.color.b, spRend.color.a - effectSpeed * Time.deltaTime);
                else
                    effectType = EffectType.etNone;
                break;

            case EffectType.etFlashing:
                // effAlphaValue grows without bound and PingPong folds it into 0 to 1, so alpha
                // bounces; at speed 0.5 one rise and fall takes 4 seconds.
                effAlphaValue += effectSpeed * Time.deltaTime;
                if (Time.time < effStopTime)
                   spRend.color = new Color(spRend.color.r, spRend.color.g, spRend.color.b, Mathf.PingPong(effAlphaValue, 1));
                else
                {
                    // When the time is up the sprite is left fully opaque, whatever point the
                    // bounce had reached.
                    spRend.color = new Color(spRend.color.r, spRend.color.g, spRend.color.b, 1);
                    effectType = EffectType.etNone;

                }
                break;

        }
	}
    public void FadeIn(float speed = defEffSpeed)
    {
        effectSpeed = speed;
        // Starting from 0 makes the fade span the full range; FadeOut instead starts from the
        // current alpha.
        spRend.color = new Color(spRend.color.r, spRend.color.g, spRend.color.b, 0);
        effectType = EffectType.etFadeIn;
    }

    public void FadeOut(float speed = defEffSpeed)
    {
        effectSpeed = speed;
        effectType = EffectType.etFadeOut;
    }

    public void Flashing(float effTime, float speed = defEffSpeed)
    {
        effStopTime = Time.time + effTime;
        effectSpeed = speed;
        // Seeding from the current alpha keeps the flashing from jumping at its first frame.
        effAlphaValue = spRend.color.a;
        effectType = EffectType.etFlashing;
    }

    public void SetAlpha(float alpha)
    {
        spRend.color = new Color(spRend.color.r, spRend.color.g, spRend.color.b, alpha);
        effectType = EffectType.etNone;
    }

    public void IncAlpha(float value)
    {
        if (spRend.color.a < 1)
        {
            spRend.color = new Color(spRend.color.r, spRend.color.g, spRend.color.b, spRend.color.a + value);
            effectType = EffectType.etNone;
        }
    }

    public bool IsOpaque()
    {
        // True at alpha 1 or above, so a value pushed past 1 by IncAlpha still counts as opaque.
        return spRend.color.a < 1 ? false : true;
    }
}
