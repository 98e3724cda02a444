/*
 * Turns skill requests into changes on a match-puzzle board owned by a PuzzleManager.
 * CreateSkillPiece places a skill piece matching a base color and attaches ExecuteSkill, with its
 * arguments, to that piece's DoingAction state. ExecuteSkill maps an integer code to one of five
 * effects: a timed point boost per piece type, fixed special-piece stamps at a random or given
 * offset, recoloring of pieces of other colors, or full-board color stamps. Pattern stamps are
 * chosen by number through reflection on private method names, and each builds an int grid whose
 * nonzero cells index a PieceType array. Init must supply the PuzzleManager first, since the skill
 * methods read it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 
using System.Reflection;
 
public class Skills : MonoBehaviour {

	
	/// <summary>
	/// Ordinals in declaration order are what ExecuteSkill compares the incoming int against: 0
	/// Tutorial, 1 PointBoost, 2 SpecialPattern, 3 ColorSwap, 4 ColorPattern. Reordering or
	/// inserting members changes which code runs which skill.
	/// </summary>
	private enum SkillType{
		Tutorial,
		PointBoost,
		SpecialPattern,
		ColorSwap,
		ColorPattern
	}
	
	/// <summary>
	/// Set by Init and used for board size, piece lookup and replacement, the list of piece types
	/// and the per-type boost array.
	/// </summary>
	private PuzzleManager _pzManager;

	
	public Skills(){
	}
	
	// Use this for initialization
	public void Init (PuzzleManager pzManager) {
		_pzManager = pzManager;
	}
	
	/// <summary>
	/// What arg1 and arg2 mean depends on the skill. For PointBoost, arg1 is the duration in
	/// seconds and arg2 the boost value. For SpecialPattern and ColorPattern, arg1 is the pattern
	/// number. For ColorSwap, arg1 is how many other colors to convert and arg2 how many pieces per
	/// color. Codes outside 0 to 4 match no branch and do nothing beyond the log call.
	/// </summary>
	public void ExecuteSkill(int skillType, int arg1, float arg2, int arg3, int arg4, int arg5, PieceBaseBehaviour.PieceType type){
		Log.Debug("Skills.ExecuteSkill called... skillType: {0} arg1: {1} arg1: {2} arg1: {3} arg1: {4} arg1: {5}, PieceBaseBehaviour.PieceType {6}", skillType, arg1, arg2, arg3, arg4, arg5, type);
		
		if(skillType == (int)SkillType.Tutorial){
			SpecialPatternTutorial();
		}
		else if(skillType == (int)SkillType.PointBoost){
			PointBoost(arg1, arg2, type);
		}
		else if(skillType == (int)SkillType.SpecialPattern){
			SpecialPattern(arg1);
		}
		else if(skillType == (int)SkillType.ColorSwap){
			// The cast truncates toward zero, so an arg2 of 2.9 asks for 2 pieces.
			ColorSwap(arg1, (int)arg2, type);
		}
		else if(skillType == (int)SkillType.ColorPattern){
			ColorPattern(arg1, type);
		}
	}
	
	/// <summary>
	/// Coroutine that the caller must start. It maps a base color to its skill piece kind (PieceBio
	/// to SpecialSkillBio and so on), then either writes that piece at the requested cell or
	/// searches for a cell that allows matching.
	/// </summary>
	public IEnumerator CreateSkillPiece(int skillType,int arg1, float arg2, int arg3, int arg4, int arg5, PieceBaseBehaviour.PieceType type, int requestedCol = -1, int requestedRow = -1, bool force = false){
		PieceBaseBehaviour.PieceType skillPieceType = PieceBaseBehaviour.PieceType.None;

		if(type == PieceBaseBehaviour.PieceType.PieceBio){
			skillPieceType = PieceBaseBehaviour.PieceType.SpecialSkillBio;
		}
		else if(type == PieceBaseBehaviour.PieceType.PieceFla){
			skillPieceType = PieceBaseBehaviour.PieceType.SpecialSkillFla;
		}
		else if(type == PieceBaseBehaviour.PieceType.PieceHig){
			skillPieceType = PieceBaseBehaviour.PieceType.SpecialSkillHig;
		}
		else if(type == PieceBaseBehaviour.PieceType.PieceTox){
			skillPieceType = PieceBaseBehaviour.PieceType.SpecialSkillTox;
		}
		else if(type == PieceBaseBehaviour.PieceType.PieceWat){
			skillPieceType = PieceBaseBehaviour.PieceType.SpecialSkillWat;
		}else{
			yield return 0;
		}
		
		
		// With force, the requested cell is overwritten without checking IsMatchAllowed. Both
		// requestedCol and requestedRow must therefore be valid indices, because the -1 defaults
		// are not replaced by random values on this path.
		if(force){
			_pzManager.SetPieceFromMatrix(requestedCol, requestedRow, skillPieceType, true);
			// Attaches ExecuteSkill by name, together with seven arguments, to the piece's
			// DoingAction state. The array's order and value types mirror ExecuteSkill's
			// parameters and must stay in step with them.
			_pzManager.GetPieceFromMatrix(requestedCol, requestedRow).SetAuxiliaryFunction(PieceBaseBehaviour.PieceState.DoingAction, this, "ExecuteSkill", new object[]{skillType,arg1, arg2, arg3, arg4, arg5, type});
		}else{
			while(true){
				// Each coordinate is random unless requested, so a caller can fix only the column
				// or only the row. Random.Range with ints excludes the upper bound, giving 0 to
				// TotalCol - 1.
				int col = requestedCol >= 0 ? requestedCol : UnityEngine.Random.Range(0, _pzManager.TotalCol);
				int row = requestedRow >= 0 ? requestedRow : UnityEngine.Random.Range(0, _pzManager.TotalRow);
				
				if( _pzManager.GetPieceFromMatrix(col, row).IsMatchAllowed ){
					_pzManager.SetPieceFromMatrix(col, row, skillPieceType, true);
					_pzManager.GetPieceFromMatrix(col, row).SetAuxiliaryFunction(PieceBaseBehaviour.PieceState.DoingAction, this, "ExecuteSkill", new object[]{skillType,arg1, arg2, arg3, arg4, arg5, type});
					break;
				}
				// No suitable cell on this try, so wait half a second and pick again. With both
				// coordinates requested, the same cell is rechecked each time, so the coroutine
				// keeps waiting until that piece allows matches.
				yield return new WaitForSeconds(0.5f);
			}
		}
	}
	
	
	/// <summary>
	/// effectDuration arrives as ExecuteSkill's int arg1. Running the countdown as a coroutine
	/// keeps the timer from blocking the caller.
	/// </summary>
	private void PointBoost(float effectDuration, float incrementPercentage, PieceBaseBehaviour.PieceType type){
		StartCoroutine(PointBoostCountDown(effectDuration, incrementPercentage, type));
	}
	
	/// <summary>
	/// Looks up a private instance method named SpecialPattern followed by the number, so an id of
	/// 3 runs SpecialPattern3. Only ids 1 to 12 have such methods in this class.
	/// </summary>
	private void SpecialPattern(int id){
		System.Type thisType = this.GetType();
		MethodInfo theMethod = thisType.GetMethod("SpecialPattern" + id, BindingFlags.NonPublic |
			BindingFlags.Instance);
		theMethod.Invoke(this, null);
	}
	
	/// <summary>
	/// Converts pieces of other colors into type. The other colors come from
	/// GetListOfPossiblesTypes in random order, at most affectedColors of them are handled, and
	/// only pieces that allow matching are gathered.
	/// </summary>
	private void ColorSwap(int affectedColors, int totalToChange, PieceBaseBehaviour.PieceType type){
		// Created once, outside the color loop, so pieces gathered for earlier colors are still in
		// it when later colors are scanned.
		List<PieceBaseBehaviour> list  = new List<PieceBaseBehaviour>();
		
		List<PieceBaseBehaviour.PieceType> excluded = GetListOfPossiblesTypes(type);
		
		for(int i = 0; i < affectedColors && i < excluded.Count; i++){
			// The outer index runs up to TotalCol and is passed first, the same (column, row)
			// order GetPieceFromMatrix receives in CreateSkillPiece, whatever the variable names
			// say.
			for(int row = 0; row < _pzManager.TotalCol; row++){
				for(int col = 0; col < _pzManager.TotalRow; col++){
					if(_pzManager.GetPieceFromMatrix(row, col).Type == excluded[i] && _pzManager.GetPieceFromMatrix(row, col).IsMatchAllowed){
						list.Add( _pzManager.GetPieceFromMatrix(row, col) );
					}
				}
			}
			// A count from 0 up to list.Count - 1 converts that many distinct random pieces; a
			// negative count, or one of at least list.Count, converts every gathered piece. With 5
			// gathered: a count of 2 converts 2 random pieces, while 7 or -1 converts all 5.
			if(totalToChange >= 0 && totalToChange < list.Count){
				int r = 0;
				for(int j = 0; j < totalToChange; j++){
					r = UnityEngine.Random.Range(0, list.Count);
					_pzManager.SetPieceFromMatrix(list[r].Col, list[r].Row, type, false);
					// Removing the chosen piece stops it from being picked twice.
					list.Remove(list[r]);
				}
			}else{
				for(int j = 0; j < list.Count; j++){
					_pzManager.SetPieceFromMatrix(list[j].Col, list[j].Row, type, false);
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the same reflection lookup as SpecialPattern, but the target takes the piece type as
	/// its only argument, so an id of 7 calls ColorPattern7(type). Only ids 1 to 12 exist here.
	/// </summary>
	private void ColorPattern(int id, PieceBaseBehaviour.PieceType type){
		Log.Warning("COLOR PATTERN ColorPattern" + id);
		object[] args = { type };
		System.Type thisType = this.GetType();
		MethodInfo theMethod = thisType.GetMethod("ColorPattern" + id, BindingFlags.NonPublic | BindingFlags.Instance);
		theMethod.Invoke(this, args);
	}
		
	/// <summary>
	/// The boost is stored in PiecesPointBoost at the type's enum ordinal, so the guard rejects
	/// types whose ordinal lies past the array. Two boosts on the same type share that one slot: a
	/// later start overwrites the value, and the first boost to finish resets it to 0.
	/// </summary>
	private IEnumerator PointBoostCountDown(float effectDuration, float incrementPercentage, PieceBaseBehaviour.PieceType type){
		if((int)type >= _pzManager.PiecesPointBoost.Length){
			Log.Warning("ERROR! the Type " + type.ToString() + " has the number " + (int)type + "Length " + _pzManager.PiecesPointBoost.Length);
		}else{
			_pzManager.PiecesPointBoost[(int)type] = incrementPercentage;
			
			PointBoostFeedback(true, type);	
			
			yield return new WaitForSeconds(effectDuration);
			
			_pzManager.PiecesPointBoost[(int)type] = 0;
			
			// Switching the feedback off clears the effect animation on every piece, not only on
			// pieces of this type.
			PointBoostFeedback(false, type);
		}
		
		yield return 0;
	}
	
	
	#region Special Pattern
	/// <summary>
	/// Each grid is a list of board rows: pattern[k] lies k rows past the offset, and its entries
	/// run across columns. A cell value n places types[n], and 0 leaves the cell alone, which is
	/// why types[0] is never set. This one stamps a single bomb.
	/// </summary>
	private void SpecialPattern1(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = PieceBaseBehaviour.PieceType.SpecialBomb;
		
		int[][] pattern = new int[1][];
        pattern[0] = new int[] {
			1,
		};
		
		ApplySpecialPattern(pattern, types);
	}
	
	/// <summary>
	/// Two bombs on a diagonal, at offsets (column 0, row 0) and (column 1, row 1).
	/// </summary>
	private void SpecialPattern2(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = PieceBaseBehaviour.PieceType.SpecialBomb;
		
		int[][] pattern = new int[2][];
        pattern[1] = new int[] {
			0,
			1,
		};
		pattern[0] = new int[] {
			1,
			0,
		};
		
		ApplySpecialPattern(pattern, types);
	}
	
	/// <summary>
	/// Three bombs on a diagonal, from column offset 2 in the first row down to column offset 0 in
	/// the third row.
	/// </summary>
	private void SpecialPattern3(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = PieceBaseBehaviour.PieceType.SpecialBomb;
		
		int[][] pattern = new int[3][];
        pattern[2] = new int[] {
			1,
			0,
			0,
		};
        pattern[1] = new int[] {
			0,
			1,
			0,
		};
        pattern[0] = new int[] {
			0,
			0,
			1,
		};
		
		ApplySpecialPattern(pattern, types);
	}
	
	/// <summary>
	/// The same diagonal as SpecialPattern3, stretched to four bombs.
	/// </summary>
	private void SpecialPattern4(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = PieceBaseBehaviour.PieceType.SpecialBomb;
		
		int[][] pattern = new int[4][];
        pattern[3] = new int[] {
			1,
			0,
			0,
			0,
		};
        pattern[2] = new int[] {
			0,
			1,
			0,
			0,
		};
        pattern[1] = new int[] {
			0,
			0,
			1,
			0,
		};
        pattern[0] = new int[] {
			0,
			0,
			0,
			1,
		};
		
		ApplySpecialPattern(pattern, types);
	}
	
	/// <summary>
	/// A single horizontal line destroyer.
	/// </summary>
	private void SpecialPattern5(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer;
		
		int[][] pattern = new int[1][];
        pattern[0] = new int[] {
			1,
		};
		
		ApplySpecialPattern(pattern, types);
	}
	
	/// <summary>
	/// Two horizontal line destroyers side by side in one row.
	/// </summary>
	private void SpecialPattern6(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer;
		
		int[][] pattern = new int[1][];
        pattern[0] = new int[] {
			1,
			1,
		};
		
		ApplySpecialPattern(pattern, types);
	}
	
	
	/// <summary>
	/// Three line destroyers in an L: two in the first row and one below the second of them.
	/// </summary>
	private void SpecialPattern7(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer;
		
		int[][] pattern = new int[2][];
        pattern[1] = new int[] {
			0,
			1,
		};
        pattern[0] = new int[] {
			1,
			1,
		};
		
		ApplySpecialPattern(pattern, types);
	}
	
	
	
	/// <summary>
	/// A 2×2 block of line destroyers.
	/// </summary>
	private void SpecialPattern8(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer;
		
		int[][] pattern = new int[2][];
        pattern[0] = new int[] {
			1,
			1,
		};
        pattern[1] = new int[] {
			1,
			1,
		};
		
		ApplySpecialPattern(pattern, types);
	}
	
	
	
	
	/// <summary>
	/// Here types holds two special kinds: 1 is a bomb and 2 a line destroyer. One row of five
	/// cells, with a line destroyer at column offset 0 and a bomb at offset 4.
	/// </summary>
	private void SpecialPattern9(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[3];
		types[1] = PieceBaseBehaviour.PieceType.SpecialBomb;
		types[2] = PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer;
		
		int[][] pattern = new int[1][];
        pattern[0] = new int[] {
			2,
			0,
			0,
			0,
			1,
		};
		
		ApplySpecialPattern(pattern, types);
	}
	
	
	/// <summary>
	/// Bombs at column offsets 0 and 4, with a line destroyer between them at offset 2.
	/// </summary>
	private void SpecialPattern10(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[3];
		types[1] = PieceBaseBehaviour.PieceType.SpecialBomb;
		types[2] = PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer;
		
		int[][] pattern = new int[1][];
        pattern[0] = new int[] {
			1,
			0,
			2,
			0,
			1,
		};
		
		ApplySpecialPattern(pattern, types);
	}
	
	
	
	
	/// <summary>
	/// Line destroyers at the four corners of a 5×5 area. The all-zero rows only set the grid's
	/// height, which the random offset uses to keep all four corners on the board.
	/// </summary>
	private void SpecialPattern11(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer;
		
		int[][] pattern = new int[5][];
        pattern[0] = new int[] {
			1,
			0,
			0,
			0,
			1,
		};
        pattern[1] = new int[] {
			0,
			0,
			0,
			0,
			0,
		};
         pattern[2] = new int[] {
			0,
			0,
			0,
			0,
			0,
		};
         pattern[3] = new int[] {
			0,
			0,
			0,
			0,
			0,
		};
        pattern[4] = new int[] {
			1,
			0,
			0,
			0,
			1,
		};
		
		ApplySpecialPattern(pattern, types);
	}
	
	
	/// <summary>
	/// Line destroyers at the corners of a 5×5 area, with a bomb at its center.
	/// </summary>
	private void SpecialPattern12(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[3];
		types[1] = PieceBaseBehaviour.PieceType.SpecialBomb;
		types[2] = PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer;
		
		int[][] pattern = new int[5][];
        pattern[0] = new int[] {
			2,
			0,
			0,
			0,
			2,
		};
        pattern[1] = new int[] {
			0,
			0,
			0,
			0,
			0,
		};
         pattern[2] = new int[] {
			0,
			0,
			1,
			0,
			0,
		};
         pattern[3] = new int[] {
			0,
			0,
			0,
			0,
			0,
		};
        pattern[4] = new int[] {
			2,
			0,
			0,
			0,
			2,
		};
		
		ApplySpecialPattern(pattern, types);
	}
	#endregion
	
	
	#region Color Patterns
	/// <summary>
	/// Fills a full-board grid from the top index down. r starts at TotalRow and sizes the array,
	/// then each r-- assignment writes the next literal one index lower, so the first literal lands
	/// on row TotalRow - 1. The seven literals fill the array exactly only when TotalRow is 7, and
	/// each holds seven entries, enough for at most seven columns.
	/// </summary>
	private void ColorPattern1(PieceBaseBehaviour.PieceType type){
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = type;
		
		int r = _pzManager.TotalRow;
		int[][] pattern = new int[r--][];
		pattern[r--] = new int[] {
			0,0,0,0,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,0,0,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,0,1,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			0,1,0,1,0,1,0,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			0,0,0,0,0,0,0,
		};
		
		ApplyColorPattern(pattern, types);
	}
	
	
	private void ColorPattern2(PieceBaseBehaviour.PieceType type){
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = type;
		
		int r = _pzManager.TotalRow;
		int[][] pattern = new int[r--][];
		pattern[r--] = new int[] {
			0,0,0,1,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
		pattern[r--] = new int[] {
			0,1,0,1,0,1,0,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			0,1,0,1,0,1,0,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			0,0,0,0,0,0,0,
		};
		
		ApplyColorPattern(pattern, types);
	}
	
	
	private void ColorPattern3(PieceBaseBehaviour.PieceType type){
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = type;
		
		int r = _pzManager.TotalRow;
		int[][] pattern = new int[r--][];
		pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
		pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
		pattern[r--] = new int[] {
			1,1,0,1,0,1,1,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			1,1,0,1,0,1,1,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
		
		ApplyColorPattern(pattern, types);
	}
	
	
	
	private void ColorPattern4(PieceBaseBehaviour.PieceType type){
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = type;
		int r = _pzManager.TotalRow;
		int[][] pattern = new int[r--][];
		pattern[r--] = new int[] {
			0,0,0,0,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
		pattern[r--] = new int[] {
			0,0,0,1,0,0,0,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			1,1,0,0,0,1,1,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			0,0,0,1,0,0,0,
		};
		
		ApplyColorPattern(pattern, types);
	}
	
	
	
	private void ColorPattern5(PieceBaseBehaviour.PieceType type){
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = type;
		
		int r = _pzManager.TotalRow;
		int[][] pattern = new int[r--][];
		pattern[r--] = new int[] {
			0,0,0,0,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
		pattern[r--] = new int[] {
			0,1,0,1,0,1,0,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			1,1,0,0,0,1,1,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			0,0,0,1,0,0,0,
		};
		
		ApplyColorPattern(pattern, types);
	}
	
	
	
	
	private void ColorPattern6(PieceBaseBehaviour.PieceType type){
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = type;
		
		int r = _pzManager.TotalRow;
		int[][] pattern = new int[r--][];
		pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
		pattern[r--] = new int[] {
			0,1,0,1,0,1,0,
		};
		pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			0,1,0,1,0,1,0,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			1,1,0,1,0,1,1,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
		
		ApplyColorPattern(pattern, types);
	}
	
	
	
	
	/// <summary>
	/// Value 2 becomes the first entry of GetListOfPossiblesTypes, a randomly chosen color other
	/// than type, so the second color changes from call to call.
	/// </summary>
	private void ColorPattern7(PieceBaseBehaviour.PieceType type){
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[3];
		types[1] = type;
		types[2] = GetListOfPossiblesTypes(type)[0];
		
		int r = _pzManager.TotalRow;
		int[][] pattern = new int[r--][];
		pattern[r--] = new int[] {
			0,0,0,1,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,1,0,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,1,0,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,2,0,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,1,2,0,0,0,
		};
        pattern[r--] = new int[] {
			0,0,2,1,0,0,0,
		};
        pattern[r--] = new int[] {
			0,0,0,2,0,0,0,
		};
		
		ApplyColorPattern(pattern, types);
	}
	
	/// <summary>
	/// A left-right mirrored two-color layout, using the same random second color as ColorPattern7.
	/// </summary>
	private void ColorPattern8(PieceBaseBehaviour.PieceType type){
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[3];
		List<PieceBaseBehaviour.PieceType> l = GetListOfPossiblesTypes(type);
		types[1] = type;
		types[2] = l[0];
		
		int r = _pzManager.TotalRow;
		int[][] pattern = new int[r--][];
		pattern[r--] = new int[] {
			0,1,0,0,0,1,0,
		};
		pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
		pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
		pattern[r--] = new int[] {
			0,0,2,0,2,0,0,
		};
		pattern[r--] = new int[] {
			0,2,1,0,1,2,0,
		};
        pattern[r--] = new int[] {
			0,1,2,0,2,1,0,
		};
        pattern[r--] = new int[] {
			0,2,0,0,0,2,0,
		};
		
		ApplyColorPattern(pattern, types);
	}
	
	/// <summary>
	/// Uses three colors: 1 is type, while 2 and 3 are the first two shuffled other colors.
	/// PieceTypes must hold at least three types for l[1] to exist.
	/// </summary>
	private void ColorPattern9(PieceBaseBehaviour.PieceType type){
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[4];
		List<PieceBaseBehaviour.PieceType> l = GetListOfPossiblesTypes(type);
		types[1] = type;
		types[2] = l[0];
		types[3] = l[1];
		
		int r = _pzManager.TotalRow;
		int[][] pattern = new int[r--][];
		pattern[r--] = new int[] {
			0,1,0,0,0,1,0,
		};
		pattern[r--] = new int[] {
			1,3,0,3,0,3,1,
		};
		pattern[r--] = new int[] {
			1,0,0,0,0,0,1,
		};
		pattern[r--] = new int[] {
			2,0,0,2,0,0,2,
		};
		pattern[r--] = new int[] {
			1,2,3,2,3,2,1,
		};
        pattern[r--] = new int[] {
			2,1,0,0,0,1,2,
		};
        pattern[r--] = new int[] {
			0,2,0,2,0,2,0,
		};
		
		ApplyColorPattern(pattern, types);
	}
	
	private void ColorPattern10(PieceBaseBehaviour.PieceType type){
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = type;
		
		int r = _pzManager.TotalRow;
		int[][] pattern = new int[r--][];
		pattern[r--] = new int[] {
			0,0,0,0,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,0,0,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
		pattern[r--] = new int[] {
			0,1,0,1,0,1,0,
		};
        pattern[r--] = new int[] {
			0,0,0,0,0,0,0,
		};
        pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
        pattern[r--] = new int[] {
			0,0,0,1,0,0,0,
		};
		
		ApplyColorPattern(pattern, types);
	}
		
	/// <summary>
	/// Two colors: 1 is type and 2 the first random other color.
	/// </summary>
	private void ColorPattern11(PieceBaseBehaviour.PieceType type){
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[3];
		List<PieceBaseBehaviour.PieceType> l = GetListOfPossiblesTypes(type);
		types[1] = type;
		types[2] = l[0];
		
		int r = _pzManager.TotalRow;
		int[][] pattern = new int[r--][];
		pattern[r--] = new int[] {
			0,0,0,0,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,0,0,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,1,0,1,0,0,
		};
		pattern[r--] = new int[] {
			0,1,0,1,0,1,0,
		};
        pattern[r--] = new int[] {
			0,0,2,0,2,0,0,
		};
        pattern[r--] = new int[] {
			0,2,1,2,1,2,0,
		};
        pattern[r--] = new int[] {
			0,0,0,1,0,0,0,
		};
		
		ApplyColorPattern(pattern, types);
	}
	
	
	/// <summary>
	/// Marks type with 1 and the first random other color with 2.
	/// </summary>
	private void ColorPattern12(PieceBaseBehaviour.PieceType type){
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[4];
		List<PieceBaseBehaviour.PieceType> l = GetListOfPossiblesTypes(type);
		types[1] = type;
		types[2] = l[0];
		types[3] = l[1];
		
		int r = _pzManager.TotalRow;
		int[][] pattern = new int[r--][];
		pattern[r--] = new int[] {
			0,0,0,2,0,0,0,
		};
		pattern[r--] = new int[] {
			0,0,2,0,2,0,0,
		};
		pattern[r--] = new int[] {
			0,2,1,0,1,2,0,
		};
		pattern[r--] = new int[] {
			0,1,0,1,0,1,0,
		};
        pattern[r--] = new int[] {
			0,0,2,0,2,0,0,
		};
        pattern[r--] = new int[] {
			0,2,1,2,1,2,0,
		};
        pattern[r--] = new int[] {
			0,0,0,1,0,0,0,
		};
		
		ApplyColorPattern(pattern, types);
	}
	
	#endregion
	
		/// <summary>
		/// Uses a fixed offset of column 4, row 4 instead of a random one, so line destroyers
		/// always land on columns 4 and 5 of row 4. The board needs at least six columns and five
		/// rows.
		/// </summary>
		private void SpecialPatternTutorial(){ 
		PieceBaseBehaviour.PieceType[] types = new PieceBaseBehaviour.PieceType[2];
		types[1] = PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer;
		
		int[][] pattern = new int[1][];
        pattern[0] = new int[] {
			1,
			1,
		};
		
		ApplySpecialPattern(pattern, types, 4, 4);
	}
	
	
	/// <summary>
	/// Covers the board from index 0 with no offset. pattern[col][row] is written to matrix[row,
	/// col], so the loop named row walks columns up to TotalCol and col walks rows. A cell is
	/// replaced only if it holds a piece that allows matching, is removable and is ready for
	/// action; other cells keep their piece.
	/// </summary>
	private void ApplyColorPattern(int[][] pattern, PieceBaseBehaviour.PieceType[] types){
		for(int row = 0; row < _pzManager.TotalCol; row++){
			for(int col = 0; col < _pzManager.TotalRow; col++){
				if(pattern[col][row] != 0){
					if(_pzManager.PiecesMatrix[row, col] != null){
						if(_pzManager.PiecesMatrix[row, col].IsMatchAllowed && 
							_pzManager.PiecesMatrix[row, col].IsRemovable &&
							_pzManager.PiecesMatrix[row, col].IsReadyForAction){
								_pzManager.SetPieceFromMatrix(row, col, types[pattern[col][row]], true);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Places the grid at an offset, and passing -1 for either delta picks both at random. The
	/// width comes from pattern[0], so every grid row must be at least that long. Random.Range
	/// excludes its upper bound: with TotalCol 7 and a five-wide grid, deltaCol is 0 or 1, covering
	/// columns 0–4 or 1–5.
	/// </summary>
	private void ApplySpecialPattern(int[][] pattern, PieceBaseBehaviour.PieceType[] types, int deltaCol = -1, int deltaRow = -1){
		if(deltaCol == -1 || deltaRow == -1){
			deltaCol = UnityEngine.Random.Range(0, _pzManager.TotalCol - pattern[0].Length);
			deltaRow = UnityEngine.Random.Range(0, _pzManager.TotalRow - pattern.Length);
		}
		
		for(int row = 0; row < pattern[0].Length; row++){
			for(int col = 0; col < pattern.Length; col++){
				// Applies the same filter as ApplyColorPattern: empty, unmatchable, unremovable or
				// not-ready cells are skipped.
				if(pattern[col][row] != 0){
					if(_pzManager.PiecesMatrix[deltaCol + row, deltaRow + col] != null){
						if(_pzManager.PiecesMatrix[deltaCol + row, deltaRow + col].IsMatchAllowed &&
							_pzManager.PiecesMatrix[deltaCol + row, deltaRow + col].IsRemovable &&
							_pzManager.PiecesMatrix[deltaCol + row, deltaRow + col].IsReadyForAction){
								_pzManager.SetPieceFromMatrix(deltaCol + row, deltaRow + col, types[pattern[col][row]], true);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Copies PieceTypes so the shuffle leaves PuzzleManager's list untouched, removes the first
	/// occurrence of typeToExclude, then swaps each position with a random one. ColorSwap and the
	/// multicolor patterns read from index 0, so their extra colors are random.
	/// </summary>
	private List<PieceBaseBehaviour.PieceType> GetListOfPossiblesTypes(PieceBaseBehaviour.PieceType typeToExclude){
		List<PieceBaseBehaviour.PieceType> list = new List<PieceBaseBehaviour.PieceType>(_pzManager.PieceTypes);
		
		list.Remove(typeToExclude);
		
		int r = 0;
		PieceBaseBehaviour.PieceType t;
		for (int i = 0; i < list.Count; i++) {
			r = UnityEngine.Random.Range(0,list.Count);
			t = list[i];
			list[i] = list[r];
			list[r] = t;
		}
		
		return list;
	}
	
	/// <summary>
	/// Turns the skill effect animation on for pieces of type and off for every other piece,
	/// skipping empty cells. With enable false, the animation is turned off on all pieces.
	/// </summary>
	private void PointBoostFeedback(bool enable, PieceBaseBehaviour.PieceType type){
		for(int i = 0; i < _pzManager.TotalCol; i++){
			for(int j = 0; j < _pzManager.TotalRow; j++){
				if(_pzManager.PiecesMatrix[i, j] != null){
					if(enable && _pzManager.PiecesMatrix[i, j].Type == type){
						_pzManager.PiecesMatrix[i, j].PGraphic.EnableSkillEffectAnimation(true);
					}else{
						_pzManager.PiecesMatrix[i, j].PGraphic.EnableSkillEffectAnimation(false);
					}
				}
			}
		}
	}
}
