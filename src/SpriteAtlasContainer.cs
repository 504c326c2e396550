/*
 * Finds sprites by name across several sprite atlases, and first resolves item, technology and
 * reward IDs to names. GetSpriteByName searches the item atlases, then the technology atlases,
 * then the other atlases, then the boxes atlas, and returns the first hit. A name present in two
 * atlases therefore resolves to the earlier one. The enemy, restore-object and quest atlases are
 * only reached through their own getters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.U2D;

[CreateAssetMenu]
public class SpriteAtlasContainer : ScriptableObject {
    public ItemsStorage storage;
    public TechnologiesTree technologies;
    public RewardsStorage rewardsStorage;
    public List<SpriteAtlas> ItemsAtlases, TechnologyAtlases;
    public List<SpriteAtlas> otherAtlases;
    public SpriteAtlas enemies;
    public SpriteAtlas boxes;
    public SpriteAtlas restoreObjects;
    public SpriteAtlas questDescriptionImages;
    public Sprite GetSpriteByName(string name) {
        Sprite sprite;
        for (int i = 0; i < ItemsAtlases.Count; i++) {
            sprite = ItemsAtlases[i].GetSprite(name);
            if (sprite != null) return sprite;
        }
        for (int i = 0; i < TechnologyAtlases.Count; i++) {
            sprite = TechnologyAtlases[i].GetSprite(name);
            if (sprite != null) return sprite;
        }
        for (int i = 0; i < otherAtlases.Count; i++) {
            sprite = otherAtlases[i].GetSprite(name);
            if (sprite != null) return sprite;
        }
        // Boxes is searched last, so a box name also used in an earlier atlas returns that atlas's
        // sprite.
        sprite = boxes.GetSprite(name);
        if (sprite != null) return sprite;

        return null;
    }
    public Sprite GetItemSpriteById(int id) {
        // Loads storage data before each lookup so Items is filled. An unknown id returns null,
        // and a known id is looked up by the item's Name.
        storage.LoadData();
        BaseItemInfo item = storage.Items.FirstOrDefault(someItem => someItem.Id == id);
        if (item != null) return GetSpriteByName(item.Name);
        return null;
    }
    public Sprite GetTechnologySpriteById(int id) {
        // Looked up by the technology's name field; an unknown id returns null.
        Technology technology = technologies.technologies.FirstOrDefault(someItem => someItem.id == id);
        if (technology != null) return GetSpriteByName(technology.name);
        return null;
    }
    public Sprite GetEnemySprite(string name) {
        return enemies.GetSprite(name);
    }
    public Sprite GetBoxSprite(string name) {
        return boxes.GetSprite(name);
    }
    public Sprite GetBoxSprite(int id) {
        // No sprite when no reward has this id.
        string name = rewardsStorage.rewards.FirstOrDefault(rew => rew.id == id)?.name;
        return name == null ? null : boxes.GetSprite(name);
    }
    public Sprite GetRestoreObjectSprite(string name) {
        return restoreObjects.GetSprite(name);
    }
    public Sprite GetQuestDescriptionSprite(string spriteName) {
        return questDescriptionImages.GetSprite(spriteName);
    }
}
