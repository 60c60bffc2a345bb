/*
 * Keeps a single shared list of Human instances and answers nearest-neighbour queries about them
 * and about active health and stamina potions. RequestClosestHuman seeds a candidate from the
 * start of the list and then scans for a strictly closer active entry, optionally skipping the
 * caller by name. The potion queries scan PoolManager's active lists in 2D. All three queries
 * write into shared scratch fields, so each call overwrites the results of the previous one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class AIManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own component.
    /// </summary>
    public static AIManager Instance;
    
    /// <summary>
    /// Awake always replaces this with an empty list, so entries must be added after it runs.
    /// RequestClosestHuman reads index 0, and for isHuman callers also index 1, so it needs at
    /// least two entries.
    /// </summary>
    public List<Human> humans;  

    /// <summary>
    /// Scratch values shared by the human query; each call overwrites them before reading them.
    /// </summary>
    float nearestDistance;
    float tempDistance;

    Human nearestHuman;

    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this; 
            
        }
        else
        {
            Destroy(this);
        }

        humans = new List<Human>();
    }

    /// <summary>
    /// Linear scan for the active Human nearest to myPosition. Only a strictly smaller distance
    /// replaces the current pick, so ties keep the earlier entry. For example, with seed distance 4
    /// and later entries at 3 and 3, the first 3 wins.
    /// </summary>
    public Human RequestClosestHuman(Vector3 myPosition,string myName,bool isHuman)
    {
        if (isHuman)
        {
            // Seed with whichever of the first two entries is not the caller. The loop starts at
            // 1, so index 0 is only reachable as the seed; an inactive seed counts as infinitely
            // far, so it is only returned when no active rival is left.
            if (myName == humans[0].humanName)
            {
                nearestHuman = humans[1];
                nearestDistance = humans[1].gameObject.activeSelf ? Vector3.Distance(humans[1].transform.position, myPosition) : Mathf.Infinity;
            }
            else
            {
                nearestHuman = humans[0];
                nearestDistance = humans[0].gameObject.activeSelf ? Vector3.Distance(humans[0].transform.position, myPosition) : Mathf.Infinity;
            }

            for (int i = 1; i < humans.Count; i++)
            {
                if (humans[i].humanName != myName && humans[i].gameObject.activeSelf)
                {
                    tempDistance = Vector3.Distance(humans[i].transform.position, myPosition);
                    if (tempDistance < nearestDistance)
                    {
                        nearestHuman = humans[i];
                        nearestDistance = tempDistance;
                    }
                }
            }
        }
        else
        {
            // Callers that are not humans exclude no one. If every entry is inactive, the seed
            // humans[0] is still returned.
            nearestHuman = humans[0];
            nearestDistance = humans[0].gameObject.activeSelf ? Vector3.Distance(humans[0].transform.position, myPosition) : Mathf.Infinity;
            for (int i = 1; i < humans.Count; i++)
            {
                if (humans[i].gameObject.activeSelf)
                {
                    tempDistance = Vector3.Distance(humans[i].transform.position, myPosition);
                    if (tempDistance < nearestDistance)
                    {
                        nearestHuman = humans[i];
                        nearestDistance = tempDistance;
                    }
                }
            }
        }
        return nearestHuman;
    }

    List<Transform> actives;
    float nearestPotionDistance;
    Vector3 nearestPotion;
    /// <summary>
    /// Compares in 2D: Vector2.Distance receives the Vector3 values through implicit conversion, so
    /// z is dropped. With an empty list nothing is assigned, and the position kept from the last
    /// potion query of either kind is returned (zero before any query).
    /// </summary>
    public Vector3 RequestClosestHealthPotion(Vector3 humanPosition)
    {
        actives = PoolManager.Instance.activeHealthPotionsList;
        if (actives.Count > 0)
        {
            nearestPotion = actives[0].position;
            nearestPotionDistance = Vector2.Distance(actives[0].transform.position, humanPosition);
            for (int i = 1; i < actives.Count; i++)
            {
                if (Vector2.Distance(actives[i].transform.position, humanPosition) < nearestPotionDistance)
                {
                    nearestPotion = actives[i].position;
                    nearestPotionDistance = Vector2.Distance(actives[i].transform.position, humanPosition);
                }
            }
        }
        return nearestPotion;
    }

    /// <summary>
    /// Same scan as RequestClosestHealthPotion, run over the stamina list, and it shares the same
    /// nearestPotion field.
    /// </summary>
    public Vector3 RequestClosestStaminaPotion(Vector3 humanPosition)
    {
        actives = PoolManager.Instance.activeStaminaPotionsList;
        if (actives.Count > 0)
        {
            nearestPotion = actives[0].position;
            nearestPotionDistance = Vector2.Distance(actives[0].transform.position, humanPosition);
            for (int i = 1; i < actives.Count; i++)
            {
                if (Vector2.Distance(actives[i].transform.position, humanPosition) < nearestPotionDistance)
                {
                    nearestPotion = actives[i].position;
                    nearestPotionDistance = Vector2.Distance(actives[i].transform.position, humanPosition);
                }
            }
        }

        return nearestPotion;

    }
}
