/*
 * Places the player in one of two test groups once and keeps it. Awake reuses a group stored in
 * the DB service, or draws one at random and writes it back so later launches get the same group.
 */
using Assets.Scripts.Framework.Services;
using UnityEngine;

public class ABTestManager: Provider
{
    const string AB_TEST_GROUP = "ab_test_group";

    public enum Group
    {
        A,
        B
    }
    
    public Group? myGroup { get; private set; }

    public void AssignToGroup()
    {
        myGroup = GetRandomGroup();
        ServiceLocator.GetDB().SetInt(AB_TEST_GROUP, (int)myGroup, true);
    }

    public bool IsAssignedToGroup()
    {
        return myGroup != null;
    }

    private Group GetRandomGroup()
    {
        // A draw in 0 to 100 above 50 gives A and the rest give B, so the split is roughly even.
        return (Random.Range(0f, 100f) > 50f)? Group.A: Group.B;
    }

    public void Awake()
    {
        if (!ServiceLocator.GetDB().HasKey(AB_TEST_GROUP))
        {
            AssignToGroup();
        }
        else
        {
            myGroup = (Group)ServiceLocator.GetDB().GetInt(AB_TEST_GROUP);
        }
    }
    public void Start() { }
    public void Destroy() { }
}
