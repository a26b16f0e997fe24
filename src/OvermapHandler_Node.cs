/*
 * Scene view of one overmap node. Setup picks the sprite by node type, using destroyed variants
 * for dead outposts and villages, colours it by side and shows army, gold, upgrade and defense
 * level. It also subscribes to node events, so upgrades and deaths update the view without a
 * rebuild. OvermapHandler calls MyUpdate each frame for the army and gold text, while Unity's own
 * Update only passes the TESTING flag to the model.
 */
using System;
using UnityEngine;

public class OvermapHandler_Node : MonoBehaviour
{
    public OvermapNode overmapNode;

    private TextMesh armySizeTextMesh;
    private TextMesh goldAmountTextMesh;

    public bool TESTING;

    public void Setup(OvermapNode overmapNode)
    {
        this.overmapNode = overmapNode;

        armySizeTextMesh = transform.Find("ArmySizeTextMesh").GetComponent<TextMesh>();
        armySizeTextMesh.text = "" + overmapNode.GetArmy().soldierAmount;

        transform.localPosition = overmapNode.GetPosition();

        goldAmountTextMesh = transform.Find("GoldAmountTextMesh").GetComponent<TextMesh>();
        // Starts at 0. Outposts and hideouts blank it below, and MyUpdate never fills it for them,
        // while other types get the node's gold each frame.
        goldAmountTextMesh.text = "0";

        switch (overmapNode.type)
        {
            case OvermapNode.Type.Castle:
                transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapCastle");
                break;
            case OvermapNode.Type.Outpost:
                {
                    transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapOutpost");
                    // Checked here as well as in Event_Callback, so a node that died before this
                    // view was built still shows as destroyed.
                    if (overmapNode.IsDead())
                    {
                        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapOutpostDestroyed");
                    }
                    goldAmountTextMesh.text = "";
                }
                break;
            case OvermapNode.Type.Village:
                {
                    transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapVillage");
                    if (overmapNode.IsDead())
                    {
                        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapVillageDestroyed");
                    }
                }
                break;
            // Castles and hideouts have no destroyed sprite, here or in Event_Callback.
            case OvermapNode.Type.Hideout:
                transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapHideout");
                goldAmountTextMesh.text = "";
                break;
        }

        transform.Find("CircleSprite").GetComponent<SpriteRenderer>().color = (overmapNode.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly);

        transform.Find("UpgradeLevel").GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetOvermapNodeUpgradeLevelSprite(overmapNode.upgradeLevel);

        // difficulty is shown one-based.
        transform.Find("DefenseLevel").GetComponent<TextMesh>().text = "" + (overmapNode.difficulty + 1);

        // Each node view registers its own listener, so every event reaches every node view.
        Event_Speaker.Add_Listener(Event_Callback, "OvermapHandler_Node");
    }
    private void Event_Callback(myNameSpace.Event_Trigger trigger, System.Object obj)
    {
        switch (trigger)
        {
            // obj is not checked here, so every node view refreshes its own upgrade and defense
            // display on any upgrade event.
            case myNameSpace.Event_Trigger.Overmap_NodeUpgraded:
                transform.Find("UpgradeLevel").GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetOvermapNodeUpgradeLevelSprite(overmapNode.upgradeLevel);
                transform.Find("DefenseLevel").GetComponent<TextMesh>().text = "" + (overmapNode.difficulty + 1);
                break;
            case myNameSpace.Event_Trigger.Overmap_NodeDead:
                // Only the view of the node passed in changes, and only if that node reports dead.
                if (overmapNode == (OvermapNode)obj && overmapNode.IsDead())
                { 
                    switch (overmapNode.type)
                    {
                        case OvermapNode.Type.Outpost:
                            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapOutpostDestroyed");
                            break;
                        case OvermapNode.Type.Village:
                            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapVillageDestroyed");
                            break;
                    }
                }
                break;
        }
    }

    void Update()
    {
        // Only a true value is passed on; clearing TESTING here leaves the node's flag as it was.
        if(TESTING) {
            overmapNode.TESTING = TESTING;
        }
    }

    public void MyUpdate()
    {
        armySizeTextMesh.text =  "" + overmapNode.GetArmy().soldierAmount;
        if (overmapNode.type != OvermapNode.Type.Outpost && overmapNode.type != OvermapNode.Type.Hideout)
        {
            goldAmountTextMesh.text = "" + overmapNode.GetGoldAmount();
        }
    }

    public Vector3 GetPosition()
    {
        return overmapNode.GetPosition();
    }

    public Army GetArmy()
    {
        return overmapNode.GetArmy();
    }

    public static OvermapHandler_Node Spawn(OvermapNode overmapNode)
    {
        Transform node_transform = UnityEngine.Object.Instantiate(Resource_Loader.Load("Overmap/pfOvermapHandler_Node", null));
        node_transform.parent = OvermapHandler.instance.transform;
        OvermapHandler_Node overmapHandlerNode = node_transform.GetComponent<OvermapHandler_Node>();
        overmapHandlerNode.Setup(overmapNode);
        return overmapHandlerNode;
    }
}
