/*
 * Plays a pooled explosion sprite animation at a given position, with the clip chosen by effect
 * kind, and can also show a particle child. Awake must run first, because it creates the hidden
 * particle object that PlaySpriteAnim turns on or off. PlaySpriteAnim stores the pool and loop
 * flag, shows the sprite and starts the clip. When the clip ends, the completion callback hides
 * the sprite and returns the object to the pool if one was given, then replays the clip if looping
 * was asked.
 */
using UnityEngine;
using Holoville.HOTween;

public class ExplosionFx : MonoBehaviour
{ 
    public enum Fx
    {
        Normal = 0,
        Line = 1,
        Halo = 2,
        Fury = 3,
        Bomb = 4,
        CrossBomb = 5,
        LineH,
        LineV
    }
    /// <summary>
    /// Indexed by the Fx value cast to int, so the order must match the enum's eight members; Line,
    /// CrossBomb, LineH and LineV all use the same line clip.
    /// </summary>
    private static string[] _animationNames =
        new string[] { "PuzzleExplosion_Normal", "PuzzleExplosion_Line", "PuzzleExplosion_Halo", "PuzzleExplosion_Fury", "PuzzleExplosion_Bomb" , "PuzzleExplosion_Line", "PuzzleExplosion_Line", "PuzzleExplosion_Line"};

    [SerializeField] private tk2dSpriteAnimator _spriteAnim;

    private GameObjectPool _gop;
    private bool _loop;
    private string _currentAnim;
    private GameObject _particle;

    private void Awake()
    {
        // Starts invisible so an instance that has not been played yet shows nothing.
        _spriteAnim.Sprite.Alpha = 0;
        _particle = Instantiate(Resources.Load("Particles/PieceExplode/Explosion", typeof(GameObject))) as GameObject;
        _particle.transform.parent = this.transform;
        _particle.SetActive(false);

    }

    public void PlaySpriteAnim(Vector3 position, Fx animFx, GameObjectPool gop = null, bool loop = false)
    {
        _gop = gop;
        _spriteAnim.Sprite.Alpha = 1;
        gameObject.transform.localPosition = position + new Vector3(0f, 0f, -50f);
        _spriteAnim.gameObject.SetActive(true);
        _currentAnim = _animationNames[(int)animFx];
        _spriteAnim.AnimationCompleted = AnimationCompleteDelegate;
        _spriteAnim.Play(_currentAnim);
        _loop = loop;
        // Only Normal and Fury show the particle. Other kinds switch it off, because a pooled
        // instance may still have it active from an earlier use.
        if (animFx == Fx.Normal || animFx == Fx.Fury)
        {
            _particle.SetActive(true);
            _particle.transform.position = this.transform.position;
        }
        else
        {
            _particle.SetActive(false);
        }

    }

    private void AnimationCompleteDelegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
    {
        if (_gop != null)
        { 
            _spriteAnim.gameObject.SetActive(false);
            _spriteAnim.Sprite.Alpha = 0;
            _gop.Release(gameObject);
        }

        // Looping replays the stored clip name each time a clip completes.
        if (_loop)
        {
            _spriteAnim.Play(_currentAnim);
        }

    }
}
