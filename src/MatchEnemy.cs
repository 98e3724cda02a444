/*
 * Holds one opponent's display data and a list of enemy characters, and picks the two characters
 * that fight in a given round. The public constructor builds the thumbnail address from the
 * opponent id and starts an empty character list. The protected constructor sets nothing, so
 * subclasses must fill every field themselves.
 */
using System.Collections.Generic;

public class MatchEnemy
{
    public string name;
    public int health;
    public int level;
    public string channelId;
    public string thumbnail;

    public List<EnemyCharacter> enemyCharacters;

    protected MatchEnemy(){
    }

    public MatchEnemy(string _id, string _name, int _health, string _channelId, int _level)
    {
        name = _name;
        health = _health;
        level = _level;
        thumbnail = AppConfig.Server + "/user/" + _id + "/thumb";
        channelId = _channelId;
        enemyCharacters = new List<EnemyCharacter>();
    }

    /// <summary>
    /// Picks characters by list position in blocks of two: round % 3 of 0 takes positions 0–1, 1
    /// takes 2–3, and 2 takes 4–5. For example, round 4 gives 4 % 3 = 1, so positions 2 and 3. A
    /// negative round number matches no case and gives an empty list. A list too short for the
    /// block gives fewer than two.
    /// </summary>
    public List<EnemyCharacter> GetCharacterOfRound(int roundNumber)
    {
        List<EnemyCharacter> _characters = new List<EnemyCharacter>();
        int enemyAdd = 0;
        foreach(EnemyCharacter enemy in enemyCharacters)
        {
            bool addCharacter = false;
            // Stops the scan as soon as the block's two characters are collected.
            if(_characters.Count == 2)
                break;

            switch(roundNumber % 3)
            {
            case 0:
                if(enemyAdd == 0 || enemyAdd == 1)
                    addCharacter = true;
                break;
            case 1:
                if(enemyAdd == 2 || enemyAdd == 3)
                    addCharacter = true;
                break;
            case 2:
                if(enemyAdd == 4 || enemyAdd == 5)
                    addCharacter = true;
                break;
            }

            if(addCharacter)
                _characters.Add(enemy);
            enemyAdd++;
        }

        return _characters;
    }
}
