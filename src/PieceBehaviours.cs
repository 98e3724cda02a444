/*
 * Defines the per-type behaviours of puzzle pieces. Each behaviour object receives the
 * PieceBaseBehaviour it acts on and, for each piece state, writes that piece's flags and chooses
 * its animation and sprite. Special pieces collect the pieces they destroy into a
 * RemobablePicesList through ChainReaction, which recurses into any unused special it reaches. The
 * collected list is then queued on the piece's PzManager as a PuzzleSubset. The
 * IsUsedInChainReaction flag is shared across the recursion; it is set before a piece's reaction
 * runs so that no special is entered twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Default behaviour for an ordinary coloured piece, and base class of every other behaviour here.
/// It sets neutral flags in Init and maps each state callback onto one of three graphic set-ups.
/// </summary>
public class PieceNormal : IPiece
{
	/// <summary>
	/// Sprite names are built as prefix + Name + postfix, so subclasses change these three strings
	/// in Init to switch sprite sets.
	/// </summary>
	protected string _prefix;
	protected string _postfixNormal;
	protected string _postfixSurprised;

	protected string _name;
	protected bool _isUsed;
	protected bool _hasAttachments;

	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}

	public bool IsUsed
	{
		get { return _isUsed; }
		set { _isUsed = value; }
	}

	public virtual bool HasAttachments
	{
		get { return _hasAttachments; }
		set { _hasAttachments = value; }
	}

	#region IPiece implementation

	/// <summary>
	/// Undoes what special Init methods set up before the piece takes a new type: the entry
	/// PieceSkill and PieceSpecial add to SpecialPiecesOnGame, the attached effect, and the
	/// colouring.
	/// </summary>
	public virtual void OnPreTypeChange(PieceBaseBehaviour p)
	{
		//remove from special pieces list
		p.PzManager.SpecialPiecesOnGame.Remove(p);

		//remove attachments
		p.RemoveFx();
		
		//remake gfx
		p.PGraphic.EnableColor(true);
		// Restores the face so the set-ups below pick the _Normal or _Surprised sprite again
		// instead of _NOFACE.
		p.HasFace = true;

		//allow removing
		p.IsRemovableByFuryMode = true;
	}

	//It'll be his type's natural behaviour
	public virtual void Init(PieceBaseBehaviour p)
	{
		// Subclasses call this first and then assign Name or override these strings, so their
		// values must be written after base.Init.
		_prefix = "PuzzlePiece_";
		_postfixNormal = "_Normal";
		_postfixSurprised = "_Surprised";
		
		p.IsSelectionAllowed = true;
		p.IsNeverMatchable = false;
		p.IsWildcard = false;
		p.IsSpecial = false;
		p.IsRemovable = true;
		p.MatchedCol = false;
		p.MatchedRow = false;
		p.WasMovedTime = 0;
		p.IsUsedInChainReaction = false;
		p.IsRemovableByFuryMode = true;
	}

	public virtual void ChainReaction(PieceBaseBehaviour p, PieceSpecial.RemobablePicesList pieces, int chainPosition)
	{

	}

	public virtual void Reaction(PieceBaseBehaviour p)
	{

	}

	public virtual void SendData(PieceBaseBehaviour p, params int[] data)
	{

	}

	public virtual void Entering(PieceBaseBehaviour p)
	{
		NormalSetUp(p);
	}

	public virtual void Normal(PieceBaseBehaviour p)
	{
		NormalSetUp(p);
	}

	public virtual void Selected(PieceBaseBehaviour p)
	{
		// When selection is disabled the focus graphics are skipped; subclasses that call
		// base.Selected still run their own code after this return.
		if (!p.IsSelectionAllowed)
		{
			return;
		}

		FocusSetUp(p);
	}

	public virtual void Swapping(PieceBaseBehaviour p)
	{
		FocusSetUp(p);
	}

	public virtual void Moved(PieceBaseBehaviour p)
	{
		NormalSetUp(p);
	}

	public virtual void DoingAction(PieceBaseBehaviour p)
	{
		FocusSetUp(p);
	}

	/// <summary>
	/// Called when the piece is about to be removed; the visual change is left to Hide.
	/// </summary>
	public virtual void WaitingToBeRemoved(PieceBaseBehaviour p)
	{
		Hide(p);
	}

	public virtual void WaitingToFall(PieceBaseBehaviour p)
	{
		NormalSetUp(p);
	}

	public virtual void Falling(PieceBaseBehaviour p)
	{
		FallingSetUp(p);
	}

	public virtual void Ending(PieceBaseBehaviour p)
	{
		FocusSetUp(p);
	}

	#endregion

	#region SetUps

	/// <summary>
	/// Resting look. For example, Name "BIO" with a face plays "PuzzlePiece_BIO_Normal", and
	/// without a face plays "PuzzlePiece_BIO_NOFACE".
	/// </summary>
	protected virtual void NormalSetUp(PieceBaseBehaviour p)
	{
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Normal);
		
		// Special pieces keep whatever colour state they already have; only ordinary pieces follow
		// IsColored.
		if (!p.IsSpecial)
		{
			p.PGraphic.EnableColor(p.IsColored);
		}

		if (p.HasFace)
		{
			p.PGraphic.PlaySpriteAnim(_prefix + _name + _postfixNormal);
		}
		else
		{
			p.PGraphic.PlaySpriteAnim(_prefix + _name + "_NOFACE");
		}
	}

	/// <summary>
	/// Same as NormalSetUp except that it plays the Land animation.
	/// </summary>
	protected virtual void FallingSetUp(PieceBaseBehaviour p)
	{
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Land);

		if (!p.IsSpecial)
		{
			p.PGraphic.EnableColor(p.IsColored);
		}

		if (p.HasFace)
		{
			p.PGraphic.PlaySpriteAnim(_prefix + _name + _postfixNormal);
		}
		else
		{
			p.PGraphic.PlaySpriteAnim(_prefix + _name + "_NOFACE");
		}
	}

	/// <summary>
	/// Used for selection, swapping, actions and the ending. It plays Bounce and switches to the
	/// _Surprised sprite, e.g. "PuzzlePiece_BIO_Surprised".
	/// </summary>
	protected virtual void FocusSetUp(PieceBaseBehaviour p)
	{
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Bounce);

		if (!p.IsSpecial)
		{
			p.PGraphic.EnableColor(p.IsColored);
		}

		if (p.HasFace)
		{
			p.PGraphic.PlaySpriteAnim(_prefix + _name + _postfixSurprised);
		}
		else
		{
			p.PGraphic.PlaySpriteAnim(_prefix + _name + "_NOFACE");
		}
	}

	protected virtual void Hide(PieceBaseBehaviour p)
	{
		p.gameObject.SetActive(true);
	}

	#endregion
}

//////////////////////////////////////////////////////////////////////////////////////////////////////

public class PieceSkill : PieceNormal
{
	/// <summary>
	/// Holds the pieces this skill hands to the remove queue. It is created in Init and appended to
	/// on each selection.
	/// </summary>
	protected List<PieceBaseBehaviour> _pieces;

	#region IPiece implementation

	/// <summary>
	/// Does not call base.Init, so every flag it needs is set here. An empty postfix gives sprite
	/// names such as "PuzzleSpecial_SkillBIO".
	/// </summary>
	public override void Init(PieceBaseBehaviour p)
	{
		_prefix = "PuzzleSpecial_";
		_postfixNormal = String.Empty;
		_postfixSurprised = String.Empty;

		_pieces = new List<PieceBaseBehaviour>();

		p.IsUsedInChainReaction = false;
		p.IsSelectionAllowed = true;
		p.IsNeverMatchable = true;
		p.IsWildcard = false;
		p.IsSpecial = true;
		p.MatchedCol = false;
		p.MatchedRow = false;
		p.WasMovedTime = 0;

		// Registering here and attaching the Halo are what OnPreTypeChange undoes later.
		p.PzManager.SpecialPiecesOnGame.Add(p);
		p.AttachFx(ExplosionFx.Fx.Halo);
	}

	public override void Selected(PieceBaseBehaviour p)
	{
		// Plays the focus graphics first. Everything after this line runs even when
		// IsSelectionAllowed was false.
		base.Selected(p);

		p.RemoveFx();

		// Marking the piece as used keeps other specials' chain reactions from entering it.
		// Disabling selection blocks a second activation.
		p.IsUsedInChainReaction = true;
		p.IsSelectionAllowed = false;
		p.PzManager.Turns++;

		p.ExecuteAuxiliaryFunction();
		
		// The skill queues only itself for removal, with the Normal explosion effect.
		_pieces.Add(p);
		p.PzManager.AddPiecesToRemoveQueue(new PuzzleSubset(PuzzleSubset.SubsetType.SpecialMatch, _pieces, ExplosionFx.Fx.Normal));
	}

	public override void DoingAction(PieceBaseBehaviour p)
	{
		base.DoingAction(p);

		p.RemoveFx();

		// Guard so that a skill reached through several paths counts one turn and runs its
		// auxiliary function once.
		if (p.IsUsedInChainReaction)
		{
			return;
		}

		p.IsUsedInChainReaction = true;
		p.PzManager.Turns++;

		p.ExecuteAuxiliaryFunction();
	}

	#endregion
}

////////////////////////
// BASE SPECIAL CLASS //
////////////////////////

public class PieceSpecial : PieceNormal
{
	/// <summary>
	/// The removal list is filled by ChainReaction and passed to the remove queue. _feedbackFx is
	/// the explosion effect sent with it, and subclasses set it in Init.
	/// </summary>
	protected RemobablePicesList _pieces;
	protected ExplosionFx.Fx _feedbackFx;

	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		_prefix = "PuzzleSpecial_";
		_postfixNormal = String.Empty;
		_postfixSurprised = String.Empty;

		_pieces = new RemobablePicesList();

		p.IsUsedInChainReaction = false;
		p.IsSelectionAllowed = true;
		p.IsNeverMatchable = true;
		p.IsWildcard = false;
		p.IsSpecial = true;
		p.IsRemovable = true;
		p.MatchedCol = false;
		p.MatchedRow = false;
		p.WasMovedTime = 0;

		p.PzManager.SpecialPiecesOnGame.Add(p);
	}

	public override void Selected(PieceBaseBehaviour p)
	{
		base.Selected(p);

		// The flag is set before ChainReaction so that specials reached by this reaction do not
		// recurse back into this piece.
		p.IsUsedInChainReaction = true;
		p.IsSelectionAllowed = false;
		p.PzManager.Turns++;

		//Make the auxiliary function
		ChainReaction(p, _pieces, 1);
		
		// Add would give a special piece position 2, because it bumps specials by one. Setting
		// ChainPosition to 1 afterwards puts the triggering piece back at 1.
		if (p.IsRemovable)
		{
			_pieces.Add(p, 1);
			p.ChainPosition = 1;
		}

		p.PzManager.AddPiecesToRemoveQueue(new PuzzleSubset(PuzzleSubset.SubsetType.SpecialMatch, _pieces.Pieces, _feedbackFx));
	}

	public override void DoingAction (PieceBaseBehaviour p)
	{
		base.DoingAction (p);

		// A special already consumed by another piece's reaction stops here. Otherwise it reacts
		// once and queues its own list.
		if (p.IsUsedInChainReaction)
		{
			return;
		}

		p.IsUsedInChainReaction = true;
		p.PzManager.Turns++;

		//Make the auxiliary function
		ChainReaction(p, _pieces, 1);

		p.PzManager.AddPiecesToRemoveQueue(new PuzzleSubset(PuzzleSubset.SubsetType.SpecialMatch, _pieces.Pieces, _feedbackFx));
	}
	#endregion

	public override void ChainReaction(PieceBaseBehaviour p, RemobablePicesList pieces, int chainPosition)
	{
		//Base class, does nothing
	}

	#region Helpful classes

	/// <summary>
	/// Ordered set of pieces to remove, each tagged with a chain position.
	/// </summary>
	public class RemobablePicesList
	{
		private List<PieceBaseBehaviour> _pieces;

		public RemobablePicesList()
		{
			_pieces = new List<PieceBaseBehaviour>();
		}

		public List<PieceBaseBehaviour> Pieces
		{
			get { return _pieces; }
		}

		/// <summary>
		/// A piece already in the list is ignored and keeps its first position. Specials go one
		/// step deeper: adding a bomb with chainPosition 1 stores it at 2, while an ordinary piece
		/// stays at 1.
		/// </summary>
		public void Add(PieceBaseBehaviour piece, int chainPosition)
		{
			if (!_pieces.Contains(piece))
			{
				if (piece.IsSpecial)
				{
					chainPosition++;
				}
				
				piece.ChainPosition = chainPosition;
				_pieces.Add(piece);
			}
		}
	}

	#endregion
}

/// <summary>
/// Special that clears its whole row (Horizontal) or whole column (Vertical) from the piece's
/// position.
/// </summary>
public class SpecialBaseLineDestroyer : PieceSpecial
{
	public enum LineType
	{
		Horizontal = 0,
		Vertical
	}

	protected LineType _type;
	
	public LineType Type
	{
		get { return _type; }
		set { _type = value; }
	}

	public override void SendData(PieceBaseBehaviour p, params int[] data)
	{
	}

	/// <summary>
	/// Shared set-up for the two line destroyers. It runs PieceSpecial.Init and then stores the
	/// direction and the sprite name.
	/// </summary>
	protected void Init(PieceBaseBehaviour p, LineType type, string name)
	{
		base.Init(p);

		//Specific data
		_type = type;
		Name = name;
	}

	/// <summary>
	/// Walks the line across the board. Cells that are empty, not ready for action, or the
	/// destroyer itself are skipped.
	/// </summary>
	public override void ChainReaction(PieceBaseBehaviour p, RemobablePicesList pieces, int chainPosition)
	{
		p.IsUsedInChainReaction = true;
		
		if ((_type == LineType.Horizontal))
		{
			
			// Horizontal case: the row stays p.Row and ix runs from 0 to TotalCol - 1.
			for (var ix = 0; ix < p.PzManager.TotalCol; ix++)
			{
				//this is the case where we don't have a single piece in its position, actually meaning 
				//that this piece is about to fall
				if (p.PzManager.PiecesMatrix[ix, p.Row] == null || !p.PzManager.PiecesMatrix[ix, p.Row].IsReadyForAction || ix == p.Col)
				{
					continue;
				}

				//We can still use this special
				//First of all this piece must be added to the linked pieces
				if (p.PzManager.PiecesMatrix[ix, p.Row].IsRemovable)
				{
					// Removable pieces join at the current position. Specials are bumped one step
					// by Add.
					pieces.Add(p.PzManager.PiecesMatrix[ix, p.Row], chainPosition);
				}

				//Then it may trigger a link
				if (p.PzManager.PiecesMatrix[ix, p.Row].IsSpecial && !p.PzManager.PiecesMatrix[ix, p.Row].IsUsedInChainReaction)
				{
					if (p.PzManager.PiecesMatrix[ix, p.Row].Type == PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer)
					{
						p.PzManager.PiecesMatrix[ix, p.Row].SendData(1);
					}

					// An unused special on the line reacts in turn with its neighbours one step
					// deeper. For example, a bomb found at position 1 adds its own surroundings at
					// position 2.
					p.PzManager.PiecesMatrix[ix, p.Row].ChainReaction(p.PzManager.PiecesMatrix[ix, p.Row], pieces, chainPosition + 1);
				}
			}
		}
		else
		{
			// Vertical case: the column stays p.Col and iy runs from 0 to TotalRow - 1.
			for (var iy = 0; iy < p.PzManager.TotalRow; iy++)
			{
				//this is the case where we don't have a single piece in its position, actually meaning 
				//that this piece is about to fall
				if (p.PzManager.PiecesMatrix[p.Col, iy] == null || !p.PzManager.PiecesMatrix[p.Col, iy].IsReadyForAction || iy == p.Row)
				{
					continue;
				}

				//We can still use this special
				//First of all this piece must be added to the linked pieces
				if (p.PzManager.PiecesMatrix[p.Col, iy].IsRemovable)
				{
					pieces.Add(p.PzManager.PiecesMatrix[p.Col, iy], chainPosition);
				}

				//Then it may trigger a link
				if (p.PzManager.PiecesMatrix[p.Col, iy].IsSpecial && !p.PzManager.PiecesMatrix[p.Col, iy].IsUsedInChainReaction)
				{
					if (p.PzManager.PiecesMatrix[p.Col, iy].Type == PieceBaseBehaviour.PieceType.SpecialVerticalLineDestroyer)
					{
						p.PzManager.PiecesMatrix[p.Col, iy].SendData(0);
					}
					
					p.PzManager.PiecesMatrix[p.Col, iy].ChainReaction(p.PzManager.PiecesMatrix[p.Col, iy], pieces, chainPosition + 1);
				}
			}
		}
	}
}

//////////////////////////
// THE BASIC ATOM TYPES //
//////////////////////////

public class PieceBlack : PieceNormal
{
	#region IPiece implementation

	/// <summary>
	/// Each basic piece differs only in the Name used to build its sprite names.
	/// </summary>
	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "BLA";
	}

	#endregion
}

public class PieceBoss : PieceNormal
{
	#region IPiece implementation
	
	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);
		
		Name = "Soap";
	}
	

	#endregion
}

public class PieceBio : PieceNormal
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "BIO";
	}

	#endregion
}

public class PieceBla : PieceNormal
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "BLA";
	}

	#endregion
}

public class PieceFla : PieceNormal
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "FLA";
	}

	#endregion
}

public class PieceHig : PieceNormal
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "HIG";
	}

	#endregion
}

public class PieceTox : PieceNormal
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "TOX";
	}

	#endregion
}

public class PieceWat : PieceNormal
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "WAT";
	}

	#endregion
}

//////////////////////////////////////////
// THE SPECIAL TEMPORARY ACTION PIECES  //
//////////////////////////////////////////

public class SpecialSkillBat : PieceSkill
{
	#region IPiece implementation

	/// <summary>
	/// Each skill differs only in Name, which gives sprites such as "PuzzleSpecial_SkillBAT".
	/// </summary>
	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "SkillBAT";
	}

	#endregion
}

public class SpecialSkillBio : PieceSkill
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "SkillBIO";
	}

	#endregion
}

public class SpecialSkillFla : PieceSkill
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "SkillFLA";
	}

	#endregion
}

public class SpecialSkillHig : PieceSkill
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "SkillHIG";
	}

	#endregion
}

public class SpecialSkillTox : PieceSkill
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "SkillTOX";
	}

	#endregion
}

public class SpecialSkillWat : PieceSkill
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "SkillWAT";
	}

	#endregion
}

//////////////////////////////////////////
// THE 6 SPECIAL EXPLOSION-TYPE PIECES  //
//////////////////////////////////////////

public class SpecialBomb : PieceSpecial
{
	/// <summary>
	/// Half-width of the square the bomb clears. A radius of 1 gives a 3x3 area.
	/// </summary>
	protected int _radius = 1;

	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "Bomb";		//this'll be the prefix for the animation
		_feedbackFx = ExplosionFx.Fx.Bomb;
	}

	#endregion

	public override void ChainReaction(PieceBaseBehaviour p, RemobablePicesList pieces, int chainPosition)
	{
		p.IsUsedInChainReaction = true;

		// With Col 3, Row 4 and radius 1 this visits columns 2–4 and rows 3–5, nine cells. At the
		// board edge the indices can be negative or past the last cell, and they are passed to
		// GetPieceFromMatrix as they are.
		for (int ix = p.Col - _radius; ix <= p.Col + _radius; ix++)
		{
			for (int iy = p.Row - _radius; iy <= p.Row + _radius; iy++)
			{
				// The centre cell is looked up like the others, but it is excluded below so the
				// bomb does not add itself here.
				PieceBaseBehaviour currentPiece = p.PzManager.GetPieceFromMatrix(ix, iy);

				if (currentPiece == null || !currentPiece.IsReadyForAction)
				{
					continue;
				}

				//Found a piece in the radius, add it to the list
				if (ix != p.Col || iy != p.Row)
				{
					// Neighbours join at the current position. An unused special among them then
					// reacts one step deeper.
					if (currentPiece.IsRemovable)
					{
						pieces.Add(currentPiece, chainPosition);
					}

					if (currentPiece.IsSpecial && !currentPiece.IsUsedInChainReaction)
					{
						//Special chain reaction
						currentPiece.ChainReaction(currentPiece, pieces, chainPosition + 1);
					}
				}
			}
		}
	}
}

public class SpecialCrossBomb : PieceSpecial
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "CrossBomb";		//this'll be the prefix for the animation
		_feedbackFx = ExplosionFx.Fx.CrossBomb;
	}

	#endregion

	/// <summary>
	/// Combines a horizontal and a vertical sweep through the bomb's own cell. Each sweep skips the
	/// bomb's position.
	/// </summary>
	public override void ChainReaction(PieceBaseBehaviour p, RemobablePicesList pieces, int chainPosition)
	{
		p.IsUsedInChainReaction = true;

		//Must destory all the pieces that are in a cross (same row and col) of this piece
		
		//First the lines
		for (int ix = 0; ix <= p.PzManager.TotalCol; ix++)
		{
			// The column index runs from 0 up to and including TotalCol, with lookups going
			// through GetPieceFromMatrix.
			PieceBaseBehaviour currentPiece = p.PzManager.GetPieceFromMatrix(ix, p.Row);

			if (currentPiece == null || !currentPiece.IsReadyForAction || ix == p.Col)
			{
				continue;
			}

			//Found a piece in the radius, add it to the list
			if (currentPiece.IsRemovable)
			{
				pieces.Add(currentPiece, chainPosition);
			}

			if (currentPiece.IsSpecial && !currentPiece.IsUsedInChainReaction)
			{
				//Special chain reaction
				currentPiece.ChainReaction(currentPiece, pieces, chainPosition + 1);
			}
		}

		//Then the columns
		for (int iy = 0; iy <= p.PzManager.TotalRow; iy++)
		{
			// Same rules for the column, with the row index running from 0 up to and including
			// TotalRow.
			PieceBaseBehaviour currentPiece = p.PzManager.GetPieceFromMatrix(p.Col, iy);

			if (currentPiece == null || !currentPiece.IsReadyForAction || iy == p.Row)
			{
				continue;
			}

			//Found a piece in the radius, add it to the list
			if (currentPiece.IsRemovable)
			{
				pieces.Add(currentPiece, chainPosition);
			}

			if (currentPiece.IsSpecial && !currentPiece.IsUsedInChainReaction)
			{
				//Special chain reaction
				currentPiece.ChainReaction(currentPiece, pieces, chainPosition + 1);
			}
		}
	}
}

/// <summary>
/// Special that removes every matchable, ready piece of the type shown by its current animation
/// frame.
/// </summary>
public class SpecialCycleBlock : PieceSpecial
{
	#region IPiece implementation

	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);
		Name = "CycleBlock";		//this'll be the prefix for the animation
	}


	#endregion

	public override void ChainReaction(PieceBaseBehaviour p, RemobablePicesList pieces, int chainPosition)
	{
		p.IsUsedInChainReaction = true;
		// The sprite animation is paused first so the frame read on the next line stays fixed
		// while the board is scanned and the graphics keep showing it.
		p.PGraphic.PauseSpriteAnim();

		// The frame index picks the target type. For example, frame 2 selects PieceHig.
		int color = p.PGraphic.GetSpriteAnimFrame();
		var pieceType = GetType(color);

		//It should destroy all the pieces of the same color (normal piece) (a bit delayed)
		for (int ix = 0; ix < p.PzManager.TotalCol; ix++)
		{
			for (int iy = 0; iy < p.PzManager.TotalRow; iy++)
			{
				// Pieces are added at the current position, and no special found here is made to
				// react.
				if (p.PzManager.PiecesMatrix[ix, iy] != null
				    && p.PzManager.PiecesMatrix[ix, iy].Type == pieceType
				    && p.PzManager.PiecesMatrix[ix, iy].IsMatchAllowed  
				    && p.PzManager.PiecesMatrix[ix, iy].IsReadyForAction
				    && p.IsRemovable)
				{
					//Found a piece with the same color, add it to the list
					pieces.Add(p.PzManager.PiecesMatrix[ix, iy], chainPosition);
				}
			}
		}
	}

	/// <summary>
	/// Maps frames 0–3 to Bio, Fla, Hig and Tox. Any other value, including negatives, falls to
	/// Wat.
	/// </summary>
	PieceBaseBehaviour.PieceType GetType(int id)
	{
		switch (id)
		{
		case 0:
			return PieceBaseBehaviour.PieceType.PieceBio;
		case 1:
			return PieceBaseBehaviour.PieceType.PieceFla;
		case 2:
			return PieceBaseBehaviour.PieceType.PieceHig;
		case 3:
			return PieceBaseBehaviour.PieceType.PieceTox;
		default:
			return PieceBaseBehaviour.PieceType.PieceWat;
		}
	}
}

public class SpecialDeadBlock : PieceNormal
{
	#region IPiece implementation

	/// <summary>
	/// A blocking piece. It keeps the normal state graphics but never matches, cannot be selected
	/// and is never removed.
	/// </summary>
	public override void Init(PieceBaseBehaviour p)
	{
		base.Init(p);

		Name = "Deadblock";
		// These strings are written after base.Init, which would otherwise set the "PuzzlePiece_"
		// set, so the sprite becomes "PuzzleSpecial_Deadblock".
		_prefix = "PuzzleSpecial_";
		_postfixNormal = String.Empty;
		_postfixSurprised = String.Empty;

		p.IsNeverMatchable = true;
		p.IsSelectionAllowed = false;
		p.IsUsedInChainReaction = true;		//Avoid chain reactions
		// With IsRemovable false, chain reactions never add this piece to a removal list.
		p.IsRemovable = false;
	}

	//This piece just lays there
	public override void Selected(PieceBaseBehaviour p)
	{
		// Selection, actions and chain reactions are not expected here, so each only logs a
		// warning instead of changing the piece.
		Log.Warning("DeadBlock selected was called");
	}

	public override void DoingAction(PieceBaseBehaviour p)
	{
		Log.Warning("DeadBlock doing action was called");
	}

	public override void ChainReaction(PieceBaseBehaviour p, PieceSpecial.RemobablePicesList pieces, int chainPosition)
	{
		Log.Warning("DeadBlock chain reaction was called");
	}

	#endregion
}

public class SpecialHorizontalLineDestroyer : SpecialBaseLineDestroyer
{
	public override void Init(PieceBaseBehaviour p)
	{
		// Uses the shared Init for the line type and name, then sets the explosion effect. The
		// vertical version mirrors this with LineType.Vertical and LineV.
		Init(p, LineType.Horizontal, "HorizontalLineDestroyer");
		_feedbackFx = ExplosionFx.Fx.LineH;
	}
}

public class SpecialVerticalLineDestroyer : SpecialBaseLineDestroyer
{
	public override void Init(PieceBaseBehaviour p)
	{
		Init(p, LineType.Vertical, "VerticalLineDestroyer");
		_feedbackFx = ExplosionFx.Fx.LineV;
	}
}
