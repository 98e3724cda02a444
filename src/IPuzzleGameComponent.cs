/*
 * Contract for a puzzle game part: its music path, its root object, an init step and a coroutine
 * game flow.
 */
using System.Collections;
using UnityEngine;

public interface IPuzzleGameComponent
{
    string BGMResourcePath { get; }
    GameObject GameComponentGameObject { get; }

    void PuzzleGameInit(PuzzleMainContent mainContent, tk2dCamera camera);
    IEnumerator StartGameFlow();
}
