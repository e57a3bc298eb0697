namespace Dalneza.FrontEnd.ClientStation.Module
{
    public partial class ModuleViewModelBase
    {
        /// <summary>
        /// The module's validation messages by view property, made on first use. A change of a
        /// property's messages is raised as a change of that property, so its binding asks
        /// IDataErrorInfo again.
        /// </summary>
        protected ValidationAdapter ModuleValidation
        {
            get
            {
                if (_moduleValidation == null)
                {
                    _moduleValidation = new ValidationAdapter { UpdateNotifier = OnPropertyChanged };
                }
                return _moduleValidation;
            }
        }
    }
}
