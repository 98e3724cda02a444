/*
 * Holds a player's profile as public fields: identity, currencies, stamina, string-keyed character
 * and map collections, item counts and the LitJson source data. The constructor seeds the item
 * quantity and enable tables from CacheManager.pvpItemDM, so that cache must be filled before a
 * profile is created.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UserProfile
{
    public string id;
    public long version;

    public string nickname;
    public string iconURL;
    public int mobageId;
    public string thumbnail;

    public bool tutorialDone;
    public bool isNewUser;
    public bool isGameCompleted;

    public int moneyCount;
    public int foodCount;
    public int staminaCount;
    
    public int freeStaminiaCount; //referes to the count of daily free stamina
    public long staminaRecoveryAt;

    //local values
    public int localStaminaCount;
    public int localFreeStaminiaCount;

    
    
    public UserStats stats;

    /// <summary>
    /// The constructor does not create these collections, so they stay null until assigned.
    /// </summary>
    public Dictionary<string, UserCharacter> characterInventory;
    public Dictionary<string, UserCharacter> characterTeam;
    public Dictionary<string, UserCharacter> characterFriend;
    public Dictionary<string, CharacterDataModel> characterHistory;
    public Dictionary<string, MapHistory> mapHistory;

    public Dictionary<string, int> itemsQuantity;
    public Dictionary<string, bool> enableItemsFromClient;

    public MapLevelState mapLevelState;
    public int inventorySize;

    public string channelId;
    public JsonData jsonSource;

    public int level;
    public int newCreaturesCount;
    public string playerRank;
    public string playerTitle;

    public UserProfile()
    {
        itemsQuantity = new Dictionary<string, int>();
        enableItemsFromClient = new Dictionary<string, bool>();


        // Each cached PvP item starts with quantity zero and enabled; a repeated id would make Add
        // throw.
        foreach (PvpItemDataModel itemDm in CacheManager.pvpItemDM.Values)
        {
            itemsQuantity.Add(itemDm.id, 0);
            enableItemsFromClient.Add(itemDm.id, true);
        }

        // Key "301" is added separately, so Add throws if the PvP item cache already holds that
        // id.
        itemsQuantity.Add(301.ToString(), 0);
        enableItemsFromClient.Add(301.ToString(), true);

    }
}
