/*
 * Lets a panel or window receive typed data when it is opened.
 */
namespace BRAMENEX.WindowsService
{
    public interface IOpener<in TOpenData>
    {
        void Open(TOpenData openData);
    }
}
