/*
 * Attaches a sprite object to a puzzle piece and then returns it to where it started. Start saves
 * the original parent, local position and layer, AttachTo moves the object under the piece's
 * sprite, and Detach restores what was saved.
 */
using UnityEngine;

public class PieceAttachment : MonoBehaviour
{
	[SerializeField]
	protected tk2dSprite _sprite;

	private PieceBaseBehaviour _piece;

	private Vector3 _normalPosition;

	private Transform _normalParent;

	private int _normalLayer;

	public virtual PieceBaseBehaviour Piece
	{
		get
		{
			return _piece;
		}
		set
		{
			_piece = value;
		}
	}

	private void Start()
	{
		_normalParent = base.transform.parent;
		_normalPosition = base.transform.localPosition;
		_normalLayer = base.gameObject.layer;
	}

	public virtual void AttachTo(PieceBaseBehaviour p)
	{
		// The attachment is parented to the piece's sprite with local z of -10, so it follows the
		// piece and draws in front of it on the same layer.
		_piece = p;
		p.HasAttachments = true;
		base.transform.parent = p.PGraphic.PieceSprite.transform;
		base.transform.localPosition = new Vector3(0f, 0f, -10f);
		base.gameObject.layer = p.PGraphic.PieceSprite.layer;
	}

	/// <summary>
	/// This must follow an AttachTo, because it dereferences _piece. It also relies on Start having
	/// already saved the original placement.
	/// </summary>
	public virtual void Detach()
	{
		_piece.HasAttachments = false;
		_piece = null;
		base.transform.parent = _normalParent;
		base.transform.localPosition = _normalPosition;
		base.gameObject.layer = _normalLayer;
	}
}
