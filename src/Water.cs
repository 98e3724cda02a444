/*
 * Moves a water surface up the puzzle board through three states run by a StateMachine from
 * FixedUpdate. Rising lifts the surface each fixed step at a rate that grows over time, turns on
 * the danger alert near the top and ends the match at the top. Draining hands over straight to
 * Paused, which waits a random time before Rising again, so each DrainWater call also buys a
 * pause. StartWater must run first, since it sets the controller and builds the states.
 */
using UnityEngine;

class Rising : StateBehaviour
{
    Water _owner;

    private float _timeToNextIncrease;
    private int _updateCount;

    public Rising(Water owner)
    {
        name = "Rising";

        this._owner = owner;

        // The interval is read here, when StartWater builds the states, so it must already be
        // configured by then.
        this._timeToNextIncrease = this._owner.WaterRiseRateUpdate;
    }

    public override void StartState()
    {
    }
    
    public override string Run()
    {
        // update rise rate
        _timeToNextIncrease -= Time.fixedDeltaTime;
        // The timer restarts from the configured update interval between increases.
        if (_timeToNextIncrease <= 0)
        {
            // Example: rate 10, increase 0.2 and interval 1 give 10.2 after the first second and
            // 10.4 after the second.
            _owner.WaterRiseRate += _owner.WaterRiseRateIncrease;
            _timeToNextIncrease = _owner.WaterRiseRateUpdate;
        }

        float montant = _owner.WaterRiseRate * Time.fixedDeltaTime;
        _owner.waterLevel.localPosition += new Vector3(0, montant, 0);
        _updateCount++;

        // check if the water is out of the board
        if (_owner.waterLevel.localPosition.y >= _owner.Controller.MainContent.PuzzleManager.PuzzleHeight)
        {
            _owner.GameOver();
            return "Paused";
        }
        else if (_owner.waterLevel.localPosition.y
            >= _owner.Controller.MainContent.PuzzleManager.PuzzleHeight - _owner.Controller.dangerRows * (_owner.Controller.MainContent.PuzzleManager.PuzzleHeight / _owner.Controller.MainContent.PuzzleManager.TotalRow))
        {
            // The danger zone starts dangerRows rows below the top: height 800, 8 rows and
            // dangerRows 2 give 800 - 2 * 100 = 600.
            _owner.Controller.Danger(true);
        }

        return "Rising";
    }

    public override void EndState()
    {
    }
}

class Draining : StateBehaviour
{
    Water _owner;

    public Draining(Water owner)
    {
        this._owner = owner;

        name = "Draining";
    }
    
    public override void StartState()
    {
    }

    public override string Run()
    {
        // Draining lasts a single step; the Paused state that follows is what holds the water
        // still after a drain.
        return "Paused";
    }

    public override void EndState()
    {
    }
}

class Paused : StateBehaviour
{
    Water _owner;

    private float _pauseLength;

    public Paused(Water owner)
    {
        this._owner = owner;

        name = "Paused";
    }

    public override void StartState()
    {
        // Random.Range with float bounds includes both ends, so the pause lies between
        // PauseMinimum and PauseMaximum seconds.
        _pauseLength = UnityEngine.Random.Range(_owner.PauseMinimum, _owner.PauseMaximum);
    }

    public override string Run()
    {
        // Run is called from FixedUpdate, where Time.deltaTime equals the fixed step.
        _pauseLength -= Time.deltaTime;

        if (_pauseLength <= 0)
        {
            return "Rising";
        }

        return "Paused";
    }

    public override void EndState()
    {
    }
}


public class Water : MonoBehaviour
{
    public Transform waterLevel;

    [SerializeField]
    private float _pauseMinimum = 1.5f;
    [SerializeField]
    private float _pauseMaximum = 5.0f;

    [SerializeField]
    private float _waterRiseRate = 10f; // amount in pixels
    [SerializeField]
    private float _waterRiseRateIncrease = 0.2f;
    [SerializeField]
    private float _waterRiseRateUpdate = 1.0f; // seconds

    [SerializeField]
    private float _drainAmountPerPiece = 20f; // amount in pixels

    private bool _waterStarted = false;

    private float _scoreRatio;

    private StateMachine _waterBehaviour;

    public float WaterLevel
    {
        get { return waterLevel.position.y; }
    }

    public float WaterRiseRate
    {
        get { return _waterRiseRate; }
        set { _waterRiseRate = value; }
    }

    public float WaterRiseRateIncrease
    {
        get { return _waterRiseRateIncrease; }
        set { _waterRiseRateIncrease = value; }
    }

    public float WaterRiseRateUpdate
    {
        get { return _waterRiseRateUpdate; }
        set { _waterRiseRateUpdate = value; }
    }

    public float PauseMinimum
    {
        get { return _pauseMinimum; }
        set { _pauseMinimum = value; }
    }
    
    public float PauseMaximum
    {
        get { return _pauseMaximum; }
        set { _pauseMaximum = value; }
    }

    public float DrainAmountPerPiece
    {
        get { return _drainAmountPerPiece; }
        set { _drainAmountPerPiece = value; }
    }

    public float ScoreRatio
    {
        get { return _scoreRatio; }
        set { _scoreRatio = value; }
    }

    private BossType2Component _controller;
    public BossType2Component Controller { get { return _controller; } }

    public void StartWater( BossType2Component controller)
    {
        _controller = controller;
        _waterBehaviour = gameObject.AddComponent<StateMachine>();

        InitStates();

        _waterStarted = true;

        _waterBehaviour.SetState("Rising");
    }

    private void InitStates()
    {
        StateBehaviour rising = new Rising(this);
        _waterBehaviour.RegisterState(rising.name, rising);

        StateBehaviour draining = new Draining(this);
        _waterBehaviour.RegisterState(draining.name, draining);

        StateBehaviour paused = new Paused(this);
        _waterBehaviour.RegisterState(paused.name, paused);
    }

    public void DrainWater(int numPieces)
    {
        // Below zero the level is left alone; otherwise it drops by DrainAmountPerPiece per piece
        // and is clamped at 0. Example: y 50, 20 per piece and 4 pieces give -30, raised back to
        // 0.
        if (waterLevel.localPosition.y >= 0)
        {
            waterLevel.localPosition -= new Vector3(0, _drainAmountPerPiece * numPieces, 0);
            if (waterLevel.localPosition.y < 0)
            {
                float restToTop = 0 - waterLevel.localPosition.y;
                waterLevel.localPosition += new Vector3(0, restToTop, 0);
            }
        }


        // Leaving the danger zone, measured with the same threshold as Rising, switches the alert
        // off.
        if (waterLevel.localPosition.y
                       < Controller.MainContent.PuzzleManager.PuzzleHeight - Controller.dangerRows * ( Controller.MainContent.PuzzleManager.PuzzleHeight / Controller.MainContent.PuzzleManager.TotalRow))
        {
            Controller.Danger(false);
        }

        _waterBehaviour.SetState("Draining");

    }

    public void DrainAllWater()
    {
        // Drains 1000 pieces' worth, clamped at 0; _waterStarted is set again because GameOver
        // cleared it.
        DrainWater(1000);
        _waterStarted = true;
    }

    public void GameOver()
    {
        _waterStarted = false;
        _controller.WaterAtTop();
    }

    public void FixedUpdate()
    {
        if (_waterStarted)
        {
            _waterBehaviour.Run();
        }
    }
}
