/*
 * Keeps the ground continuous under the player by leapfrogging two blocks. Once this block falls
 * behind the player, Update moves it to sit just ahead of otherBlock, which is expected to do the
 * same with this one. Before moving, it can refill its EnvironmentPosition children.
 * GenerateGround separately stacks copies of the AsphaltBlock child downward inside the block.
 */
using UnityEngine;

public class GroundBlock : MonoBehaviour
{
    public bool randomEnvironment;
    public Transform otherBlock;

    private Transform player;
    private float halfSize;
    private float endOffset = 10f;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        halfSize = GetComponent<Renderer>().bounds.size.z / 2;
    }

    void Update()
    {
        // The block moves once its far edge is more than endOffset behind the player. For example,
        // with z 50, halfSize 25 and the player at 90, the test is 75 < 80, so it moves.
        if (transform.position.z + halfSize < player.transform.position.z - endOffset)
        {
            if (randomEnvironment)
            {
                CreateEnvironment();
            }

            // Setting z to otherBlock's centre plus one full length puts the two blocks end to
            // end, provided both have the same length.
            transform.position = new Vector3(otherBlock.position.x, otherBlock.position.y, otherBlock.position.z + halfSize * 2);
        }
    }



    public void GenerateGround()
    {
        Transform asphaltBlock = transform.Find("AsphaltBlock");

        float wholeBlockSize = GetComponent<Renderer>().bounds.size.z / 10;
        float scalarSize = asphaltBlock.GetComponent<Renderer>().bounds.size.z * asphaltBlock.localScale.y;
        float initialY = asphaltBlock.localPosition.y;

        // For example, a block depth of 100 gives 10, and an asphalt depth of 2 at y scale 1 gives
        // 2, so the loop makes 5 copies, each scalarSize/2 lower than the one before.
        int howManyToCreate = (int)(wholeBlockSize / scalarSize);

        for (int i = 1; i <= howManyToCreate; ++i)
        {
             GameObject newObj = Instantiate(asphaltBlock.gameObject) as GameObject;
             newObj.transform.parent = transform;

             newObj.transform.localPosition = new Vector3(asphaltBlock.localPosition.x, initialY - scalarSize / 2 * i, asphaltBlock.localPosition.z);
             newObj.transform.localRotation = asphaltBlock.localRotation;
             newObj.transform.localScale = asphaltBlock.localScale;
        }
    }

    public void CreateEnvironment()
    {

        EnvironmentPosition[] environmentPositions = GetComponentsInChildren<EnvironmentPosition>();

        foreach (EnvironmentPosition environmentPosition in environmentPositions)
        {
            environmentPosition.GenerateObject();
        }
    }

}
