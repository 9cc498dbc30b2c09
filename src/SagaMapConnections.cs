/*
 * Editor-only helper that draws a white gizmo line between each hangar and every non-null entry in
 * its connectedHangars; at play time, Start disables the component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SagaMapConnections : MonoBehaviour {

	void Start () {
        if (Application.isPlaying)
        {
            this.enabled = false;
        }
	}
	
	void Update () {
	}

    void OnDrawGizmos()
    {
        Hangar[] hangars = FindObjectsOfType<Hangar>();
        Gizmos.color = Color.white;
        
        foreach ( var h in hangars )
        {
            foreach( var connection in h.connectedHangars )
            {
                if ( connection == null )
                    continue;

                Vector3 start = GetHangarPoint( h, connection.transform.position );
                Vector3 end =  GetHangarPoint ( connection, h.transform.position );

                Gizmos.DrawLine( start, end );
            }
        }
    }

    /// <summary>
    /// Ignores from and returns the hangar's center, so the gizmo lines join centers.
    /// </summary>
    private Vector3 GetHangarPoint( Hangar h, Vector3 from )
    {
        return h.transform.position;
    }
}
