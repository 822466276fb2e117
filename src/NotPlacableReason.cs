/// <summary>
/// Gives the reasons an animal cannot be placed as a fixed set of shared instances. The static
/// constructor builds each one once, and the private constructor blocks any others, so callers can
/// compare reasons by reference.
/// </summary>
public class NotPlacableReason
{
    public static NotPlacableReason NotAnAnimal { get; private set; }
    public static NotPlacableReason NotEnoughPlace { get; private set; }
    public static NotPlacableReason WrongSpecies { get; private set; }
    public static NotPlacableReason PlaceOccupied { get; private set; }
    public static NotPlacableReason TooManyRoomMates { get; private set; }

    static NotPlacableReason()
    {
        NotAnAnimal = new NotPlacableReason("not_placable_reason_scrollingmessage_not_an_animal");
        NotEnoughPlace = new NotPlacableReason("not_placable_reason_scrollingmessage_not_enough_room");
        WrongSpecies = new NotPlacableReason("not_placable_reason_scrollingmessage_wrong_species");
        PlaceOccupied = new NotPlacableReason("not_placable_reason_scrollingmessage_place_occupied");
        TooManyRoomMates = new NotPlacableReason("not_placable_reason_scrollingmessage_too_many_animals");
    }

    /// <summary>
    /// Holds the message key given at construction, not the display text itself.
    /// </summary>
    public string Display { get; private set; }

    private NotPlacableReason(string display)
    {
        Display = display;
    }

    public override string ToString()
    {
        // For example, NotEnoughPlace prints as "NotPlacableReason: " followed by its key.
        return GetType().Name + ": " + Display;
    }
}
