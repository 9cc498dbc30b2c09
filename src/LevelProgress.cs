/*
 * Places a flight progress bar under a hangar on the world map. UpdateProgress shows the green bar
 * and the flag for the selected stage's stored progress. PlayHideAnimation shows only the red
 * animated part, under the current stage's hangar, after a return from the stage end screen. The
 * object hides itself at Start, and each call parents it to the relevant hangar so it moves with
 * that marker.
 */
using UnityEngine;

public class LevelProgress : MonoBehaviour
{
    public tk2dClippedSprite flyProgressGreen;
    public tk2dUISpriteAnimator flyProgressRed;
    public Transform flyProgressFlag;
    public SpriteRenderer flyProgressSelection;

    /// <summary>
    /// progressPos is a field, so the x set by one call carries into later ones.
    /// </summary>
    Vector3 progressPos = new Vector3( 1.0f, 0.16f, -0.98f );
    Vector3 flagPos = new Vector3( -1.0f, 0.63f, 2.0f );

    void Start()
    {
        this.gameObject.SetActive( false );
        flyProgressRed.SetFrame( 0 );
    }

    /// <summary>
    /// ingameVisited only appears in the log. The animation plays only when the stage is over and
    /// the previous menu state was StageEnd.
    /// </summary>
    public void PlayHideAnimation( bool ingameVisited )
    {
        Utils.DebugLog( "LevelProgress:: PlayHideAnimation() " + ingameVisited );

        if ( StageManager.Instance.StageOver &&
            UIController.Instance.GetPreviousState() == UIController.MenuState.StageEnd )
        {
            transform.parent = StageManager.Instance.GetStageHangar( StageManager.Instance.CurrentStage ).transform;

            progressPos.x = 2.3f;
            transform.localPosition = progressPos;
            gameObject.SetActive( true );
            flyProgressGreen.gameObject.SetActive( false );
            flyProgressFlag.gameObject.SetActive( false );
            flyProgressRed.gameObject.SetActive( true );
            flyProgressSelection.enabled = false;
            flyProgressRed.SetFrame( 0 );
            flyProgressRed.Play();
        }
    }

    public void UpdateProgress( Hangar h )
    {
        //Check if we are inside the hangar.
        if ( h.StageInfo.SceneName != StageManager.Instance.SelectedStage )
            return;

        //Move object under certain hangar object so it is permanently behind the stage.
        transform.parent = h.transform;

        flyProgressRed.SetFrame( 0 );

        float progress = Statistics.Instance().LevelProgress;

        if ( progress > 0 )
        {
            progressPos.x = 2.3f;
            flyProgressGreen.ClipRect = new Rect( flyProgressGreen.ClipRect.x, flyProgressGreen.ClipRect.y, progress, flyProgressGreen.ClipRect.height );
            // The flag slides with progress across 2.6 units starting from x = -1; progress 0.5
            // puts it at 0.3.
            flagPos.x = -1.0f + ( progress * 2.6f );
            flyProgressFlag.localPosition = flagPos;
            flyProgressGreen.gameObject.SetActive( true );
            flyProgressFlag.gameObject.SetActive( true );
            flyProgressRed.gameObject.SetActive( true );
            flyProgressSelection.enabled = true;
        }
        else
        {
            // Without progress, every part is hidden and the object sits at x = 1.
            progressPos.x = 1.0f;
            flyProgressGreen.gameObject.SetActive( false );
            flyProgressFlag.gameObject.SetActive( false );
            flyProgressRed.gameObject.SetActive( false );
            flyProgressSelection.enabled = false;
        }

        transform.localPosition = progressPos;
        this.gameObject.SetActive( true );
    }

    public void SetSelection( bool select )
    {
        flyProgressSelection.enabled = select;
    }
}
