/*
 * Groups enums for activity kinds, image sources, login outcomes and transition directions. They
 * carry no explicit values, so each member's number is its declaration order.
 */
namespace SysaVia.Enums
{
    public enum ActivityType
    {
        Hour,
        NonConformity,
        Note
    }
    public enum ImageCapture
    {
        Camera,
        Gallery
    }
    public enum LoginEnums
    {
        UnknownUser,
        IsAdmin,
        IsOfflineOnFirstLogin,
        LoginOk,
        Empty,
        NotSyncedFromBST,
        NotActive,
        LoginOkOffline,
        CantReachServer,
        NeedsInternet,
    }
    public enum TransitionAnimation
    {
        UpDown,
        LeftRight
    }
}
