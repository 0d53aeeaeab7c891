namespace PELMEVIA.Common.Model
{
    public enum MainViewModelEventType
    {
        ChangePrintPath,
        PrintSettingCahnged,
        LastLabelOutOfEdge,
        AnswerContinueOnOutBoundaryOnPrint
    }

    /// <summary>
    /// A message between the engine and the designer's main view: what happened, and its value.
    /// </summary>
    public class MainViewModelEventArgs
    {
        public MainViewModelEventArgs(MainViewModelEventType messengerType, object eventArgs)
        {
            MessengerType = messengerType;
            EventArgs = eventArgs;
        }

        public MainViewModelEventType MessengerType { get; private set; }
        public object EventArgs { get; private set; }
    }
}
