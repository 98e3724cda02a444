/*
 * Bundles the puzzle manager, UI widgets, board container and effects that PuzzleGameComponent
 * reads; it only holds references and has no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleMainContent : MonoBehaviour
{
	public PuzzleManager PuzzleManager;

	public UIPuzzleBoard PuzzleBoard;

	public UIScoreManager ScoreManager;

	public UITimerBar TimerManager;

	public UIGameLoopTitles TitleManager;

	public UIFuryBackground FuryBG;

	public List<UICharacterSkill> SkillCharacter;

	public GameObject GOSkillFeedback;

	public UIPlayerBattleStats PlayerStats;

	public UIStarsBar StarsBar;

	public GameObject PuzzleContainer;

	public Shake PuzzleShake;

	public UIPuzzleGlow PuzzleGlow;
}
