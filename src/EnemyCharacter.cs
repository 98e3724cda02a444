/// <summary>
/// Holds an enemy's id and power and resolves its character data. SetCharactersDm reads the shared
/// CacheManager dictionary when the id is present. Otherwise it asks DataModelQueue, adds the
/// response unless that id is already cached, and sets characterDm inside the callback, so
/// characterDm may still be unset right after the call returns.
/// </summary>
public class EnemyCharacter
{
    public string id;
    public int power;

    public CharacterDataModel characterDm;
    public void SetCharactersDm(string characterId)
    {
        if (CacheManager.characterDM.ContainsKey(characterId))
        {
            characterDm = CacheManager.characterDM[characterId];
        }
        else
        {
            DataModelQueue.GetSingle<CharacterDataModel>(characterId, delegate(CharacterDataModel response)
            {
                if (!CacheManager.characterDM.ContainsKey(response.id))
                {
                    CacheManager.characterDM.Add(response.id, response);
                }
                characterDm = response;
            });
        }
    }
}
