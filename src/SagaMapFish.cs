/*
 * Makes a fish sprite jump at random intervals among marker points. Start gathers the marker
 * children and seeds the frame counters. Update counts frames, and at the end of each interval it
 * moves the fish to a random marker, picks a facing and plays its jump clip once. Timing is
 * counted in frames, so the real interval depends on frame rate.
 */
using UnityEngine;
using System.Collections.Generic;

public class SagaMapFish: MonoBehaviour
{
    public GameObject fishSprite;
    public List<GameObject> locations;

    private int randomLoc;

    private int playIdleAnimation = 100; //pick new idle animation time
    private int playIdleAnimationC;
    private bool playIdleAnim;

    private int direction;

    void Start()
    {

        // Rebuilds the list from direct children named "rPoint" only, so entries assigned in the
        // Inspector are discarded.
        locations.Clear();
        for(int i=0; i<transform.childCount; i++)
        {
            GameObject newChild = transform.GetChild(i).gameObject;

            if(newChild.name == "rPoint")
            {
                locations.Add(newChild);
            }
        }

        if(locations.Count>0)
        {
            randomLoc = Random.Range(0, locations.Count);
        }

        // The first jump comes after 50 to 99 frames, and later ones after 320 to 639, because the
        // int Random.Range excludes its maximum.
        playIdleAnimation = Random.Range(50, 100);
        playIdleAnimationC = 0;
        direction = Random.Range(0, 2);
        playIdleAnim = false;
    }

    private void Update()
    {
        playIdleAnimationC++;

        //play new idle animation
        if (playIdleAnimationC > playIdleAnimation)
        {
            playIdleAnimationC = 0;
            playIdleAnimation = Random.Range(320, 640);

            // Gives 0 or 1, which is applied below as a mirrored or a normal x scale.
            direction = Random.Range(0, 2);

            if (locations.Count > 0)
            {
                randomLoc = Random.Range(0, locations.Count);
            }

            playIdleAnim = true;

            //update position
            if (locations.Count > 0)
            {
                // Only x and y come from the marker, so the fish keeps its own z depth.
                fishSprite.transform.position = new Vector3(locations[randomLoc].transform.position.x,
                                                locations[randomLoc].transform.position.y,
                                                fishSprite.transform.position.z);
            }

        }


        if (playIdleAnim)
        {
            playIdleAnim = false;

            //update direction
            if(direction>=1)
                fishSprite.transform.localScale = new Vector3(1,1,1);
            else
                fishSprite.transform.localScale = new Vector3(-1, 1, 1);

            // The jump is skipped when there is no animator or no clip named FishJump.
            if (fishSprite.GetComponent<tk2dSpriteAnimator>() != null &&
                fishSprite.GetComponent<tk2dSpriteAnimator>().GetClipByName("FishJump") != null)
            {
                fishSprite.GetComponent<tk2dSpriteAnimator>().Play("FishJump");
            }
        }
    }
}
