using Logic.Objects;

namespace Logic
{
    /// <summary>
    /// Raised by SMSManager when a post has been added to the phone book.
    /// </summary>
    public delegate void NewPostInPhoneBookEventHandler(PhoneBookPostObject post);

    /// <summary>
    /// Raised when the highest allowed number of concatenated messages changes; index is the
    /// selected entry of the max-concat list.
    /// </summary>
    public delegate void SmsMaxConcatDelegate(int index);
}
