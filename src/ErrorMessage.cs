namespace MDCAdminTool
{
    /// <summary>
    /// An error posted to the output list, where it shows its message.
    /// </summary>
    public class ErrorMessage
    {
        public string Message { get; set; }

        public override string ToString()
        {
            return Message;
        }
    }
}
