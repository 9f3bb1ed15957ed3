// Stand-in for the shell's wizard (Brimerel.MIP.UI.App.WpfUI.Common): a wizard view model that makes its
// first step current and tells whether that step is valid, and a view that shows the current step.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Brimerel.MIP.UI.App.WpfUI.Common.ViewModels;

namespace Brimerel.MIP.UI.App.WpfUI.Common
{
    public interface IWizardBusinessObject
    {
    }

    public interface IWizardViewModel : INotifyPropertyChanged
    {
        object CurrentStepViewModel { get; }

        Type CurrentStepViewType { get; }

        bool IsCurrentStepValid { get; }
    }

    public abstract class WizardStepViewModelBase<T> : NotifyBaseClass
    {
        protected WizardStepViewModelBase(T businessObject)
        {
            BusinessObject = businessObject;
        }

        public T BusinessObject { get; private set; }

        public abstract string DisplayName { get; }

        public virtual bool HideStepHeaders
        {
            get { return false; }
        }

        public abstract bool IsValid();

        public virtual void BeforeShow()
        {
        }

        public virtual void Close()
        {
        }
    }

    public class CompleteStep<T>
    {
        public WizardStepViewModelBase<T> ViewModel { get; set; }

        public Type ViewType { get; set; }
    }

    public class WizardViewModel<T> : NotifyBaseClass, IWizardViewModel
    {
        private CompleteStep<T> _currentStep;

        public WizardViewModel(T businessObject)
        {
            BusinessObject = businessObject;
            var notifying = businessObject as INotifyPropertyChanged;
            if (notifying != null)
            {
                notifying.PropertyChanged += (s, e) => OnPropertyChanged("IsCurrentStepValid");
            }
        }

        public T BusinessObject { get; private set; }

        public bool CanMoveBackFromLastStep
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public object CurrentStepViewModel
        {
            get { return _currentStep == null ? null : _currentStep.ViewModel; }
        }

        public Type CurrentStepViewType
        {
            get { return _currentStep == null ? null : _currentStep.ViewType; }
        }

        public bool IsCurrentStepValid
        {
            get { return _currentStep != null && _currentStep.ViewModel.IsValid(); }
        }

        public void ProvideSteps(IEnumerable<CompleteStep<T>> steps)
        {
            _currentStep = steps.FirstOrDefault();
            if (_currentStep != null)
            {
                _currentStep.ViewModel.PropertyChanged += (s, e) => OnPropertyChanged("IsCurrentStepValid");
                _currentStep.ViewModel.BeforeShow();
            }
            OnPropertyChanged("CurrentStepViewModel");
            OnPropertyChanged("IsCurrentStepValid");
        }
    }

    /// <summary>Shows the current step's view with the step's view model as its DataContext.</summary>
    public class WizardView : ContentControl
    {
        public WizardView()
        {
            DataContextChanged += (s, e) => ShowCurrentStep();
        }

        private void ShowCurrentStep()
        {
            var wizard = DataContext as IWizardViewModel;
            if (wizard == null || wizard.CurrentStepViewType == null)
            {
                Content = null;
                return;
            }
            var view = (FrameworkElement)Activator.CreateInstance(wizard.CurrentStepViewType);
            view.DataContext = wizard.CurrentStepViewModel;
            Content = view;
        }
    }
}
