/*
 * Draws a progress path between two map points, turned to face the end point and filled in
 * proportion to current points out of max points. Init must run first: it places the segment,
 * rotates the container, stretches the empty path over the full distance and sets the filled path.
 * IncrementPointsCoroutine plays the NameTag burst at the midpoint and waits for it. It then
 * tweens the filled path to its new length while Update keeps the painting animation at the path's
 * tip. UpdatePath takes points away and redraws the path with no animation.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class MapSegment : MonoBehaviour 
{
    [SerializeField]
    GameObject _segment;

    [SerializeField]
    NameTag _nameTagAnim;

    [SerializeField]
    GameObject _container;

    [SerializeField]
    tk2dSprite _emptyPath = null;

    [SerializeField]
    tk2dSprite _path = null;

    [SerializeField]
    tk2dSpriteAnimator _paintingAnimation = null;

    [SerializeField]
    AudioClip _sfxLevelPointSlide;

    Transform _start;
    Transform _end;
    Vector3 _assetInitRotation = new Vector3(0, 0, -90);
    int _maxPoints;
    int _currentPoints;
    float _distance;
    float _pathAssetSize;
    bool _updatePosPaintingAnimation;
    
    void Update()
    {
        if(_updatePosPaintingAnimation)
        {
            // The filled path's bounds height tracks its tip, so the painting animation follows
            // the growing path while the scale tween runs.
            _paintingAnimation.transform.localPosition = new Vector3(_paintingAnimation.transform.localPosition.x, _path.GetBounds().size.y, _paintingAnimation.transform.localPosition.z);
        }
    }
    
    public void Init(Transform start, Transform end, int maxPoints, int currentPoints = 0)
    {
        _start = start;
        _end = end;
        _maxPoints = maxPoints;
        _currentPoints = Mathf.Clamp(currentPoints, 0, _maxPoints);

        // The segment sits 22 units above the start point, and _distance below is measured from
        // this shifted position rather than from start.
        gameObject.transform.position = new Vector3(_start.position.x, _start.position.y + 22, 0);
        // Adds -90 degrees to the start-to-end angle so the path's local Y axis, along which it is
        // scaled, points at the end; an end straight to the right (0 degrees) gives a -90 turn.
        _container.transform.Rotate(new Vector3(0,0,GetAngleOfLineBetweenTwoPoints(_start.transform.position, new Vector3(_end.transform.position.x, _end.transform.position.y, 1)))+ _assetInitRotation);

        _distance = Vector3.Distance(gameObject.transform.position, _end.transform.position);        
        // Y scale is distance over sprite height, so the empty path spans the whole length; a
        // distance of 300 and a height of 100 give a scale of 3.
        _emptyPath.scale = new Vector3(1,_distance/_emptyPath.GetBounds().size.y,1);
        _pathAssetSize = _path.GetBounds().size.y;

        _paintingAnimation.gameObject.SetActive(false);
        
        AdjustPath();
        
    }

    public Vector3 GetMiddlePoint()
    {
        return (_start.position + _end.position) / 2;
    }

    public void IncrementPoints(int increment, System.Action cb = null)
    {
        StartCoroutine(IncrementPointsCoroutine(increment,cb));
    }

    public IEnumerator IncrementPointsCoroutine(int increment = 0, System.Action cb = null)
    {
        if (increment <= 0)
            yield return 1;

        _updatePosPaintingAnimation = true;

        float incrementDuration = 1f;
        Vector3 middle = GetMiddlePoint();
        middle = new Vector3(middle.x, middle.y, _nameTagAnim.transform.position.z);
        // The burst repeats once for each point added, so larger increments take longer before the
        // path starts to grow.
        _nameTagAnim.PlayAnimation(middle, increment);
        while (_nameTagAnim.IsPlaying)
         {
             yield return 0;
         }

		_currentPoints += increment;
        _currentPoints = Mathf.Clamp(_currentPoints, 0, _maxPoints);
        // Fill fraction is current over max points, turned into a Y scale; distance 300, 2 of 4
        // points and an asset height of 50 give scale 3, which is 150 units.
        Vector3 newScale = new Vector3(1, _distance * _currentPoints / (_maxPoints * _pathAssetSize), 1);

        var seq = new Sequence(new SequenceParms().Loops(1, LoopType.Yoyo));
        seq.Append(HOTween.To(_path, incrementDuration, new TweenParms().Prop("scale", newScale).Ease(EaseType.Linear)));
        seq.Play();

        _paintingAnimation.gameObject.SetActive(true);
        // The painting animation stays visible for the tween's full second while Update moves it
        // each frame.
        yield return new WaitForSeconds(incrementDuration);
        _paintingAnimation.gameObject.SetActive(false);

        _updatePosPaintingAnimation = false;

        if (cb != null)
            cb();

        yield return 1;
    }

    void AdjustPath()
    {
        _path.scale = Vector3.one;
        _path.scale = new Vector3(1, _distance * _currentPoints / (_maxPoints * _pathAssetSize), 1);

        // Puts the painting animation at the filled path's current height, its tip, ready for the
        // next increment.
        _paintingAnimation.transform.localPosition = new Vector3(_paintingAnimation.transform.localPosition.x, _path.GetBounds().size.y, _paintingAnimation.transform.localPosition.z);
    }

    public void UpdatePath(int IncrementToSet)
    {
        // Subtracts the given amount rather than adding it, clamped to 0 through max; 3 points
        // minus 5 stays at 0.
        _currentPoints = Mathf.Clamp(_currentPoints - IncrementToSet, 0, _maxPoints);
        AdjustPath();
    }

    public static float GetAngleOfLineBetweenTwoPoints(Vector3 p1, Vector3 p2)
    {
        float xDiff = p2.x - p1.x;
        float yDiff = p2.y - p1.y;
        // Angle in degrees, counterclockwise from +X; p2 straight above p1 gives 90.
        return Mathf.Atan2(yDiff, xDiff) * (180 / Mathf.PI);
    }
}
