/*
 * Shows a fury level as the height of a tiled sprite, splitting a 640-unit maximum into equal
 * steps, one per level.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class UIPuzzleBoard : MonoBehaviour {
    [SerializeField] tk2dTiledSprite _furyFeedback;
    int _furyLevel;
    float _increment;
    float _maxSize = 640;
    int _totalLevels = 7;

    void Awake () {
        SetIncrement();
    }

    public int TotalLevels {
        get {
            return _totalLevels;
        }
        set {
            _totalLevels = value;
            SetIncrement();
        }
    }

    /// <summary>
    /// Negative levels become 0 and are always applied, while a repeated non-negative level returns
    /// early. With 7 levels each step is about 91.4, so level 3 gives 274.3 and level 8 clamps at
    /// 640.
    /// </summary>
    public void FuryLevel(int level) {
        if(level < 0)
            level = 0;
        else if(_furyLevel == level)
            return;

        _furyLevel = level;

        float size = _increment * _furyLevel;
        if(size > _maxSize)
            size = _maxSize;

        _furyFeedback.dimensions = new Vector2(_furyFeedback.dimensions.x, size);
    }

    void SetIncrement() {
        _increment = _maxSize / _totalLevels;
    }
}
