/*
 * Declares an orders form's module parameters and properties, a shutdown request and a per-account
 * positions refresh.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
 {
    public interface IOrdersFormBase
    {
        ModuleParameters Parameters { get; }
        IOrderModuleProperties ModuleProperties { get; }

        //Methods
        void RequestShutdown();
        void RefreshPositionsList(String account);
     }
 }
