/*
 * Scene singleton that sorts this object's children into entity categories by matching substrings
 * in their names. Awake stores the most recently awakened instance in Instance.
 */
using System.Collections.Generic;
using System.Linq;
using UniExtensions;
using UnityEngine;

public class GameEntityCollector : MonoBehaviour
{
    public enum Type
    {
        Enclosure,
        Animal,
        Decoration,
        Building,
        EnclosureObject,

    }

    public static GameEntityCollector Instance;

    void Awake()
    {
        Instance = this;
    }

    public List<GameObject> GetGameobjectByType(Type type)
    {
        // An enum value without a case returns an empty list.
        var returnList = new List<GameObject>();
        var allChilds = new List<GameObject>(gameObject.Children());
        switch (type)
        {
            case Type.Animal:
                returnList.AddRange(allChilds.Where(each => each.name.Contains("animals.")));
                break;
            // Matching is by substring, so the prefix may appear anywhere in the name.
            // "enclosure." does not match "enclosureObjects.fence" because the dot must follow
            // directly, which keeps the two categories apart.
            case Type.Enclosure:
                returnList.AddRange(allChilds.Where(each => each.name.Contains("enclosure.")));
                break;
            case Type.Decoration:
                returnList.AddRange(allChilds.Where(each => each.name.Contains("deco.")));
                break;
            case Type.Building:
                returnList.AddRange(allChilds.Where(each => each.name.Contains("buildings.")));
                break;
            case Type.EnclosureObject:
                returnList.AddRange(allChilds.Where(each => each.name.Contains("enclosureObjects.")));
                break;
        }
        return returnList;
    }
}
