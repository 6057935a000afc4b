/*
 * Plain data holder for a license message's id, title, text and parameter.
 */
namespace Desk.Licenses.Model
{
    public class LicenseMessage
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string Parameter { get; set; }
    }
}
