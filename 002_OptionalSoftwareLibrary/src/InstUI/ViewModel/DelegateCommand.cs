/*
 * Two ICommand implementations that wrap delegates. The plain version ignores the command
 * parameter; the generic one casts it to T. Neither raises its own CanExecuteChanged.
 * Subscriptions are forwarded to CommandManager.RequerySuggested, so WPF re-checks CanExecute on
 * its own input-driven requeries. RaiseCanExecuteChanged forces a requery for every command, not
 * just this one. The wizard's Back, Next and Cancel commands use the parameterless form.
 */
using System;
using System.Windows.Input;

namespace InstUI.ViewModel
{
    /// <summary>
    /// コマンドを提供できるクラスです。
    /// </summary>
    public sealed class DelegateCommand : ICommand
    {
        private Action _execute;
        private Func<bool> _canExecute;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="execute"></param>
        public DelegateCommand(Action execute)
            : this(execute, () => true)
        {
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>
        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            // Delegates are stored without checks; a null one throws NullReferenceException when
            // the command is invoked.
            this._execute = execute;
            this._canExecute = canExecute;
        }
        
        /// <summary>
        /// 実行できるかどうかを返します。
        /// </summary>
        /// <returns></returns>
        public bool CanExecute()
        {
            return this._canExecute();
        }

        /// <summary>
        /// 実行します。
        /// </summary>
        public void Execute()
        {
            this._execute();
        }

        /// <summary>
        /// 実行できるかどうをイベントで通知するためのメソッドです。
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Subscribers attach to the global CommandManager event rather than to this instance.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// CanExecuteをイベントで通知して、実行できるかどうを問い合わせてもらうためのメソッドです。
        /// </summary>
        public void RaiseCanExecuteChanged()
        { 
            // Asks WPF to re-evaluate CanExecute on all commands.
            CommandManager.InvalidateRequerySuggested(); 
        }

        /// <summary>
        /// ICommandの実行できるかどうかを返すメソッドを実装。
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        bool ICommand.CanExecute(object parameter)
        {
            // The parameter is discarded.
            return this.CanExecute();
        }

        /// <summary>
        /// ICommandの実行メソッドを実装。
        /// </summary>
        /// <param name="parameter"></param>
        void ICommand.Execute(object parameter)
        {
            this.Execute();
        }
    }

    /// <summary>
    /// コマンドを提供できるクラスです。
    /// </summary>
    /// <typeparam name="T">引数の型</typeparam>
    public sealed class DelegateCommand<T> : ICommand
    {
        private Action<T> _execute;
        private Func<T, bool> _canExecute;

        /// <summary>
        /// 引数の型がValueTypeかどうかを保持します。
        /// </summary>
        private static readonly bool IS_VALUE_TYPE = typeof(T).IsValueType;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="execute"></param>
        public DelegateCommand(Action<T> execute)
            : this(execute, o => true)
        {
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            // The single-argument constructor supplies a predicate that always returns true.
            this._execute = execute;
            this._canExecute = canExecute;
        }

        /// <summary>
        /// 実行できるかどうかを返します。
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(T parameter)
        {
            return this._canExecute(parameter);
        }

        /// <summary>
        /// 実行します。
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(T parameter)
        {
            this._execute(parameter);
        }

        /// <summary>
        /// 実行できるかどうをイベントで通知するためのメソッドです。
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// ICommandの実行できるかどうかを返すメソッドを実装。
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        bool ICommand.CanExecute(object parameter)
        {
            // Goes through Cast, so a parameter of the wrong type throws InvalidCastException here
            // rather than reaching the predicate.
            return this.CanExecute(Cast(parameter));
        }

        /// <summary>
        /// ICommandの実行メソッドを実装。
        /// </summary>
        /// <param name="parameter"></param>
        void ICommand.Execute(object parameter)
        {
            this.Execute(Cast(parameter));
        }

        /// <summary>
        /// 引数をパラメータの型にキャストするメソッド。
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private T Cast(object parameter)
        {
            // For value types, a null parameter becomes default(T) (for example 0 for int),
            // because unboxing null would throw. For reference types, null passes through, and any
            // other mismatched object throws InvalidCastException.
            if (IS_VALUE_TYPE)
            {
                return parameter != null ? (T)parameter : default(T);
            }
            else
            {
                return (T)parameter;
            }
        }
    }
}
