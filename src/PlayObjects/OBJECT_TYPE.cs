namespace PlayObjects
{
    /// <summary>
    /// The level editor's object kinds, in the order of its keys D4 to F4; each value is the
    /// object type that SceneLoader reads.
    /// </summary>
    public enum OBJECT_TYPE
    {
        SPIKES,
        TNT,
        PLANK,
        FAN,
        AMMO,
        GOAL,
        HELICOPTER,
        MOVING_PLATFORM,
        BLOCK,
        MINIGUN,
        PHASE_BLOCK
    }
}
