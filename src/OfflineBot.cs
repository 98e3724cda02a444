/*
 * Offline opponent built through MatchEnemy's protected constructor, which leaves the channel,
 * level and empty thumbnail to this class. InitBotData loads six characters and the bot's
 * settings, and it must run before Update, which reads those settings. Update adds the elapsed
 * time and, once per item interval, picks an item by cumulative probability. It writes the choice
 * to MatchManager.CurrentItem, where the next reader consumes it once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offline bot.
/// </summary>
public class OfflineBot : MatchEnemy
{
    private BotDataModel _dm;
    private float _timer;

    public OfflineBot(string _name, int _health) : base()
    {
        name = _name;
        health = _health;
        thumbnail = string.Empty;
        enemyCharacters = new List<EnemyCharacter>();
        _timer = 0;
    }

    public void InitBotData(BotDataModel dm)
    {
        // A new instance is made for each character, so each list entry holds its own
        // character's data.
        EnemyCharacter enemy = new EnemyCharacter();
        enemy.power = 100;

        enemy.SetCharactersDm(dm.characterId1);
        enemyCharacters.Add(enemy);

        enemy = new EnemyCharacter();
        enemy.power = 100;
        enemy.SetCharactersDm(dm.characterId2);
        enemyCharacters.Add(enemy);

        enemy = new EnemyCharacter();
        enemy.power = 100;
        enemy.SetCharactersDm(dm.characterId3);
        enemyCharacters.Add(enemy);

        enemy = new EnemyCharacter();
        enemy.power = 100;
        enemy.SetCharactersDm(dm.characterId4);
        enemyCharacters.Add(enemy);

        enemy = new EnemyCharacter();
        enemy.power = 100;
        enemy.SetCharactersDm(dm.characterId5);
        enemyCharacters.Add(enemy);

        enemy = new EnemyCharacter();
        enemy.power = 100;
        enemy.SetCharactersDm(dm.characterId6);
        enemyCharacters.Add(enemy);

        _dm = dm;
    }

    /// <summary>
    /// Probabilities are cumulative percentages against a roll in 0–100. With 20, 30 and 10, a roll
    /// of 15 picks item 1, 35 picks item 2 (below 50), 55 picks item 3 (below 60), and 75 uses
    /// nothing.
    /// </summary>
    public void Update(float interval)
    {
        _timer += interval;
        if(_timer >= _dm.itemInterval)
        {
            // Resetting to zero drops any time past the interval, so the next roll waits a full
            // interval.
            _timer = 0;
            float dieRoll = UnityEngine.Random.Range(0f, 100f);

            if(dieRoll < _dm.itemId1Probability)
            {
                // Item ids must be numeric strings, or int.Parse throws. A write replaces any item
                // not yet read from MatchManager.
                Singleton<MatchManager>.instance.CurrentItem = (PVPItemBase.ItemType)int.Parse(_dm.itemId1);
            }
            else if(dieRoll < (_dm.itemId1Probability + _dm.itemId2Probability))
            {
                Singleton<MatchManager>.instance.CurrentItem = (PVPItemBase.ItemType)int.Parse(_dm.itemId2);
            }
            else if(dieRoll < (_dm.itemId1Probability + _dm.itemId2Probability + _dm.itemId3Probability))
            {
                Singleton<MatchManager>.instance.CurrentItem = (PVPItemBase.ItemType)int.Parse(_dm.itemId3);
            }
            else
            {
                Debug.Log("Bot not using item, dieRoll was " + dieRoll);
            }
        }
    }
}
