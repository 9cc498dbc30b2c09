/*
 * Scene-wide holder of hangar art and line settings that Hangar reads through the static Instance.
 * Awake stores the instance, so it must run before any hangar asks for sprites, and if a scene has
 * several, the last one to wake wins. The Hangar* properties resolve their sprite names to ids in
 * the collection on every read.
 */
using UnityEngine;

public class HangarParameters : MonoBehaviour {

    private static HangarParameters _instance;
    public static HangarParameters Instance { get { return _instance; } }

    public tk2dSpriteCollection _spriteCollection;

    public string _hangarLockedSprite;
    public string _hangarUnderConstructionSprite;
    public string _hangarUnlockedSprite;
    public string _hangarChallengeSprite;
    public string _hangarBossSprite;

    public string _hangarTransitionAnimUnlocking;
    public string _hangarTransitionAnimUnderConstruction;

    public Color _hangarTintSummer;
    public Color _hangarTintWinter;
    public Color _hangarTintEgypt;
    public Color _hangarTintFuture;

    public GameObject ContentParent;
    public tk2dSpriteCollectionData SpriteCollection { get { return _spriteCollection == null ? null : _spriteCollection.spriteCollection; } }
    public float ConnectionLineWidth = 2.0f;
    public float LineZLevel = 3.0f;


    public Material hangarLineMaterial;

    public int HangarLocked { get { return GetSpriteId( _hangarLockedSprite ); } }
    public int HangarUnlocked { get { return GetSpriteId(_hangarUnlockedSprite); } }
    public int HangarChallenge { get { return GetSpriteId(_hangarChallengeSprite); } }
    public int HangarUnderConstruction { get { return GetSpriteId(_hangarUnderConstructionSprite); } }
    public int HangarBoss { get { return GetSpriteId(_hangarBossSprite); } }

    void Awake()
    {
        _instance = this;
    }

    int GetSpriteId( string name )
    {
        // Returns 0 when no sprite collection is assigned.
        return ( SpriteCollection != null ) ? SpriteCollection.GetSpriteIdByName( name ) : 0;
    }
}
