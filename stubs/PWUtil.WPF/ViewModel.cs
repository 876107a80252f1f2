// Stand-in for the maker's WPF utility library (PWUtil.WPF): view model bases and commands.
using System;
using System.Windows.Input;

namespace PWUtil.WPF.Classes.AbstractBaseClasses.ViewModel
{
    public abstract class clsVMAbstractBase { }
}

namespace PWUtil.WPF.Classes.ViewModel
{
    public class clsVMBase : AbstractBaseClasses.ViewModel.clsVMAbstractBase { }
}

namespace PWUtil.WPF.Commands
{
    // Asks WPF to re-query CanExecute whenever input changes.
    public abstract class clsCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public virtual bool CanExecute(object parameter) => true;

        public abstract void Execute(object parameter);
    }
}

namespace PWUtil.WPF.Classes.General
{
    public class clsCommand : Commands.clsCommandBase
    {
        private readonly Action<object> m_Execute;
        private readonly Func<object, bool> m_CanExecute;

        public clsCommand(Action<object> execute, Func<object, bool> canexecute = null)
        {
            m_Execute = execute ?? throw new ArgumentNullException(nameof(execute));
            m_CanExecute = canexecute;
        }

        public override bool CanExecute(object parameter) => m_CanExecute == null || m_CanExecute(parameter);

        public override void Execute(object parameter) => m_Execute(parameter);
    }
}
