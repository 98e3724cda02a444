/*
 * Sits beside a PuzzleManager and turns puzzle events into visual feedback: explosions, chain
 * labels, combo numbers and food fly-ups. Awake reads the board size from the manager and builds
 * one GameObjectPool per effect prefab, so TotalCol and TotalRow must already be valid at that
 * point. Each Show method takes an object from its pool, places it under this object and hands the
 * pool to the effect, which releases itself when its animation ends. Line and cross explosions are
 * built from mirrored or rotated copies of a single animation.
 */
using UnityEngine;

[RequireComponent(typeof(PuzzleManager))]
public class PuzzleFeedback : MonoBehaviour
{
    [SerializeField]
    private GameObject _explosionFxPrefab;
    [SerializeField]
    private GameObject _singleScoreFxPrefab;
    [SerializeField]
    private GameObject _scoreFxPrefab; 
    [SerializeField]
    private GameObject _foodFxPrefab; 
    
    private PuzzleManager _pzManager;
    private GameObjectPool _foodFxObjectPool;
    private GameObjectPool _scoreFxObjectPool;
    private GameObjectPool _explosionFxObjectPool;
    private GameObjectPool _singleScoreFxObjectPool;

    private void Awake()
    {
        _pzManager = gameObject.GetComponent<PuzzleManager>();
        InitObjectPools();
    }

    private void InitObjectPools()
    {
        _explosionFxObjectPool = gameObject.AddComponent<GameObjectPool>();
        _explosionFxObjectPool.DefaultName = "ExplosionFx";
        // Pool sizes scale with the cell count. For example, an 8 by 8 board gives 128 explosion
        // and chain-label objects and 64 combo and food objects.
        _explosionFxObjectPool.Init(_pzManager.TotalCol * _pzManager.TotalRow * 2, _explosionFxPrefab);

        _singleScoreFxObjectPool = gameObject.AddComponent<GameObjectPool>();
        _singleScoreFxObjectPool.DefaultName = "SingleScoreFx";
        _singleScoreFxObjectPool.Init(_pzManager.TotalCol * _pzManager.TotalRow * 2, _singleScoreFxPrefab);

        _scoreFxObjectPool = gameObject.AddComponent<GameObjectPool>();
        _scoreFxObjectPool.DefaultName = "ScoreFx";
        _scoreFxObjectPool.Init(_pzManager.TotalCol * _pzManager.TotalRow, _scoreFxPrefab);

        _foodFxObjectPool = gameObject.AddComponent<GameObjectPool>();
        _foodFxObjectPool.DefaultName = "FoodFx";
        _foodFxObjectPool.Init(_pzManager.TotalCol * _pzManager.TotalRow, _foodFxPrefab);
    }

    public void ShowScoreFlyup(Vector3 position, int n)
    {
        ScoreFx fx = _scoreFxObjectPool.GetGameObject().GetComponent<ScoreFx>();
        // Parenting under this object makes the position passed to Play a position in this
        // object's local space.
        fx.transform.parent = gameObject.transform;
        fx.Play(position, n, _scoreFxObjectPool);
    }
    
    public void ShowFoodFlyup(Vector3 position)
    {
        FoodFx fx = _foodFxObjectPool.GetGameObject().GetComponent<FoodFx>();
        fx.transform.parent = gameObject.transform;
        fx.Play(position, _foodFxObjectPool);
    }

    public void ShowExplosion(Vector3 position, ExplosionFx.Fx fxType)
    {
        // A horizontal line uses two unrotated copies: one at normal scale and one mirrored with x
        // scale -1, so they face opposite ways.
        if (fxType == ExplosionFx.Fx.LineH)
        {
            ExplosionFx fx = _explosionFxObjectPool.GetGameObject().GetComponent<ExplosionFx>();
            fx.transform.parent = gameObject.transform;
            // Scale and rotation are set on every use because pooled instances keep the transform
            // from their last use.
            fx.transform.localScale = new Vector3(1, 1, 1);
            fx.transform.eulerAngles = new Vector3(0, 0, 0);

            ExplosionFx fx2 = _explosionFxObjectPool.GetGameObject().GetComponent<ExplosionFx>();
            fx2.transform.parent = gameObject.transform;
            fx2.transform.localScale = new Vector3(-1, 1, 1);
            fx2.transform.eulerAngles = new Vector3(0, 0, 0);

            fx.PlaySpriteAnim(position, fxType, _explosionFxObjectPool, false);
            fx2.PlaySpriteAnim(position, fxType, _explosionFxObjectPool, false);
        }
        else if (fxType == ExplosionFx.Fx.LineV)
        {
            // A vertical line rotates its two copies to +90 and -90 degrees about z instead of
            // mirroring them.
            ExplosionFx fx = _explosionFxObjectPool.GetGameObject().GetComponent<ExplosionFx>();
            fx.transform.parent = gameObject.transform;
            fx.transform.localScale = new Vector3(1, 1, 1);
            fx.transform.eulerAngles = new Vector3(0, 0, 90);

            ExplosionFx fx2 = _explosionFxObjectPool.GetGameObject().GetComponent<ExplosionFx>();
            fx2.transform.parent = gameObject.transform;
            fx2.transform.localScale = new Vector3(1, 1, 1);
            fx2.transform.eulerAngles = new Vector3(0, 0, -90);

            fx.PlaySpriteAnim(position, fxType, _explosionFxObjectPool, false);
            fx2.PlaySpriteAnim(position, fxType, _explosionFxObjectPool, false);
        }
        else if (fxType == ExplosionFx.Fx.CrossBomb)
        {
            // A cross bomb combines both layouts, taking four pool objects per call: two
            // horizontal copies (one mirrored) and two rotated to ±90 degrees.
            ExplosionFx fx = _explosionFxObjectPool.GetGameObject().GetComponent<ExplosionFx>();
            fx.transform.parent = gameObject.transform;
            fx.transform.localScale = new Vector3(1, 1, 1);
            fx.transform.eulerAngles = new Vector3(0, 0, 0);

            ExplosionFx fx2 = _explosionFxObjectPool.GetGameObject().GetComponent<ExplosionFx>();
            fx2.transform.parent = gameObject.transform;
            fx2.transform.localScale = new Vector3(-1, 1, 1);
            fx2.transform.eulerAngles = new Vector3(0, 0, 0);

            ExplosionFx fx3 = _explosionFxObjectPool.GetGameObject().GetComponent<ExplosionFx>();
            fx3.transform.parent = gameObject.transform;
            fx3.transform.localScale = new Vector3(1, 1, 1);
            fx3.transform.eulerAngles = new Vector3(0, 0, 90);

            ExplosionFx fx4 = _explosionFxObjectPool.GetGameObject().GetComponent<ExplosionFx>();
            fx4.transform.parent = gameObject.transform;
            fx4.transform.localScale = new Vector3(1, 1, 1);
            fx4.transform.eulerAngles = new Vector3(0, 0, -90);

            fx.PlaySpriteAnim(position, fxType, _explosionFxObjectPool, false);
            fx2.PlaySpriteAnim(position, fxType, _explosionFxObjectPool, false);
            fx3.PlaySpriteAnim(position, fxType, _explosionFxObjectPool, false);
            fx4.PlaySpriteAnim(position, fxType, _explosionFxObjectPool, false);
        }
        else
        {
            // Every other type plays a single instance.
            ExplosionFx fx = _explosionFxObjectPool.GetGameObject().GetComponent<ExplosionFx>();
            fx.transform.parent = gameObject.transform;
            fx.PlaySpriteAnim(position, fxType, _explosionFxObjectPool, false);
        }

    }

    public void ShowSingleScore(PieceBaseBehaviour piece)
    {
        // A chain label is shown only for special pieces past chain position 1, and the piece's
        // ChainPosition is the number displayed.
        if (piece.ChainPosition > 1 && piece.IsSpecial)
        {
            SingleScoreFx fx = _singleScoreFxObjectPool.GetGameObject().GetComponent<SingleScoreFx>();
            fx.Play(piece.transform.localPosition, piece.ChainPosition, _singleScoreFxObjectPool);
        }
    }

    public void ShowExplosion(PuzzleSubset subset, ExplosionFx.Fx fxType)
    {
        // Each piece in the subset gets its own explosion of the same type plus a possible chain
        // label, so a 5-piece LineH subset takes 10 explosion objects.
        for (int i = 0; i < subset.TotalPieces; i++)
        {
            ShowExplosion(subset.Subset[i].transform.localPosition, fxType);
            ShowSingleScore(subset.Subset[i]);
        }
    }

    public ExplosionFx GenerateInstance()
    {
        // Makes an instance outside the pools; the caller owns it, and no pool ever releases it.
        GameObject n = Instantiate(_explosionFxPrefab) as GameObject;
        return n.GetComponent<ExplosionFx>();
    }
}
