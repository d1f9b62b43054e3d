namespace PrineNo.Interfaces
{
    /// <summary>Platform calls that a platform head implements.</summary>
    public interface ICustomService
    {
        void UpdateBadgeCount();
        void CloseApplication();
    }
}
