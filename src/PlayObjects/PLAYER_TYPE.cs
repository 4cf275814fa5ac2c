/*
 * Three player kinds: person, doll and pig.
 */
namespace PlayObjects
{
    public enum PLAYER_TYPE
    {
        PERSON,
        DOLL,
        PIG
    }
}
