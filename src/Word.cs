namespace Belsadex.Bravetor.Model
{
    /// <summary>
    /// A word taught by an activity, with its picture and its audio.
    /// </summary>
    public class Word
    {
        public string name;
        public string imageURL;
        public string audioURL;
    }
}
