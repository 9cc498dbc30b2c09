/*
 * Shows a treasure chest as opened or closed by switching between two named box sprites.
 */
using UnityEngine;

public class TreasureBox : MonoBehaviour {

    public tk2dSprite box;

    public void SetOpened( bool open )
    {
        if ( open )
        {
            box.SetSprite( "Treasure_01" );
        }
        else
        {
            box.SetSprite( "Treasure_00" );
        }
    }
}
