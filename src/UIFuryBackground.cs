/*
 * While the fury effect is shown, scrolls a column of cloned ray objects upward in an endless
 * loop. Start makes _furyRaysClonesTotal clones under the container, spaced 1100 units apart, then
 * hides the container. Show toggles both the container and the scrolling.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIFuryBackground : MonoBehaviour
{
    [SerializeField]
    private GameObject _furyContainer;

    [SerializeField]
    private GameObject _furyRays;

    [SerializeField]
    private int _furyRaysClonesTotal;

    [SerializeField]
    private float _velocity = 2000f;

    private bool _isEnabled;
    private float _positionLimit = 1100f;
    private List<GameObject> _furyRaysClones;

    void Start()
    {
        GenerateClones();
        _furyContainer.SetActive(false);
    }

    void Update()
    {
        if(_isEnabled)
        {
            UpdatePosition();
        }
    }

    public void Show(bool enable)
    {
        if(_isEnabled != enable)
        {
            _isEnabled = enable;
            _furyContainer.SetActive(enable);
        }
    }

   private void GenerateClones()
   {
        _furyRaysClones = new List<GameObject>();
        for(int a=0; a<_furyRaysClonesTotal; a++)
        {
            var clone = Instantiate(_furyRays) as GameObject;
            clone.transform.parent = _furyContainer.transform;
            // Clone a starts at y = 1100 * (a - 1); with three clones that is -1100, 0 and 1100.
            clone.transform.localPosition = new Vector3(0, _positionLimit * (a-1), _furyRays.transform.position.z);
            clone.SetActive(true);
            _furyRaysClones.Add(clone);
        }
   }

    private void UpdatePosition()
    {
        for(int i=0; i<_furyRaysClonesTotal; i++)
        {
            // Moves each clone up by _velocity units per second, 2000 by default.
            _furyRaysClones[i].transform.localPosition += new Vector3(0, Time.deltaTime * _velocity, 0);

            // Wraps a clone to the bottom slot once it passes the top: with three clones, a ray
            // above 2200 jumps to -1100.
            if(_furyRaysClones[i].transform.localPosition.y > _positionLimit * (_furyRaysClonesTotal-1))
            {
                _furyRaysClones[i].transform.localPosition = new Vector3(_furyRaysClones[i].transform.localPosition.x, -_positionLimit, _furyRaysClones[i].transform.localPosition.z);
            }
        }

    }
}
