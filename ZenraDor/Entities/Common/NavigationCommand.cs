/*
 * Lists the navigation requests as a plain enum with no explicit values, so each member's integer
 * is its position in this list; inserting, removing or reordering members changes the number of
 * every member after it.
 */
namespace ZenraDor.Entities.Common
{
    /// <summary>
    /// Les demandes de navigation traitées par le médiateur de navigation
    /// </summary>
    public enum NavigationCommand
    {
        About,
        AttachEmptyPack,
        BookingLocation,
        Caretaking,
        ChangeMagAssociation,
        ChangeSalerAssociation,
        Exchange,
        GoBack,
        GoNext,
        InWaitingLine,
        Inventory,
        ItmCategForecast,
        List,
        ListEntitySelector,
        MainMenu1,
        MainScreen,
        NetworkParameter,
        OutWaitingLine,
        OutputControl,
        PassFeet,
        PopupCameraPage,
        PosteAssociation,
        ReturnControl,
        SizeItmPack,
        Stock,
        WelcomeCustomer
    }
}
