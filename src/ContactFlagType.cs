/// <summary>
/// What the player can learn about a contact. All sets or clears every known-field at once;
/// HasMetPlayer has no field of its own in ContactKnowledge. The names travel as text inside the
/// [UnlockCharKnowledge=...] tag and are parsed back on delivery.
/// </summary>
public enum ContactFlagType
{
    HasMetPlayer,
    Image,
    Name,
    Number,
    Address,
    Company,
    Job,
    All
}
