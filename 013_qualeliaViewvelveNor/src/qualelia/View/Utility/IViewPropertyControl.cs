// A page of a view's properties dialog (qualelia.View.Utility).
namespace qualelia.View.Utility
{
    public interface IViewPropertyControl
    {
        void LoadProperties();
        void SaveProperties();
        void CancelProperties();
        void CloseProperties();
    }
}
