/*
 * Stand-in for the Mit services utilities: chained actions. An executor runs its actions in order
 * on one GenericParameters bag. Each action says it is done by calling the callback that it was
 * given (through SafeCall), at once or later, and only then does the next one start. An action
 * that called RequestAbort stops the chain. At the end, or at the stop, the executor's callback
 * gets the bag.
 */
using System;
using System.Collections.Generic;


namespace Mit_ServicesUtils
{
	public class GenericParameters
	{
		Dictionary<string, object> values = new Dictionary<string, object>();

		public void AddParameter(string name, object value)
		{
			values[name] = value;
		}

		public object TryGetParamterValue(string name, object defaultValue)
		{
			object value;
			if (values.TryGetValue(name, out value))
			{
				return value;
			}
			return defaultValue;
		}
	}

	public abstract class ChainedAction
	{
		bool abortRequested;

		protected abstract void RunAction(GenericParameters parameters, Action<GenericParameters> callback);

		protected void RequestAbort()
		{
			abortRequested = true;
		}

		protected void SafeCall(Action<GenericParameters> callback, GenericParameters parameters)
		{
			if (callback != null)
			{
				callback(parameters);
			}
		}

		internal void Run(GenericParameters parameters, Action<GenericParameters> onDone, Action<GenericParameters> onAbort)
		{
			abortRequested = false;
			RunAction(parameters, (doneParameters) =>
			{
				if (abortRequested)
				{
					onAbort(doneParameters);
				}
				else
				{
					onDone(doneParameters);
				}
			});
		}
	}

	public class CustomChainedAction : ChainedAction
	{
		Action<GenericParameters> action;

		public CustomChainedAction(Action<GenericParameters> action)
		{
			this.action = action;
		}

		protected override void RunAction(GenericParameters parameters, Action<GenericParameters> callback)
		{
			if (action != null)
			{
				action(parameters);
			}
			SafeCall(callback, parameters);
		}
	}

	public class ChainedActionExecutor
	{
		List<ChainedAction> actions = new List<ChainedAction>();

		public void Add(ChainedAction action)
		{
			actions.Add(action);
		}

		public void Execute(GenericParameters parameters, Action<GenericParameters> callback)
		{
			RunFrom(0, parameters, callback);
		}

		void RunFrom(int index, GenericParameters parameters, Action<GenericParameters> callback)
		{
			if (index >= actions.Count)
			{
				Finish(parameters, callback);
				return;
			}
			actions[index].Run(parameters,
				(doneParameters) => RunFrom(index + 1, doneParameters, callback),
				(doneParameters) => Finish(doneParameters, callback));
		}

		static void Finish(GenericParameters parameters, Action<GenericParameters> callback)
		{
			if (callback != null)
			{
				callback(parameters);
			}
		}
	}
}
