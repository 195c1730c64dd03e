/*
 * Base component that, on Awake, finds the nearest IViewModel on its own object or an ancestor and
 * forwards named invocations to it. If that view model implements IInvoke the call is delegated to
 * it. Otherwise a public method of that name is invoked by reflection. If there is none, the
 * search resumes from the parent transform upward.
 */
global using Binder = GalsaNia.Core.DataBinding.Binder;
using UnityEngine;
using System;
using System.Reflection;
using GalsaNia.Core.Utils;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
namespace GalsaNia.Core.DataBinding;


public class Binder : MonoBehaviour, IInvoke
{
	protected IViewModel ViewModel;
	

	void Awake()
	{
		ViewModel = FindViewModel(transform);
	}

    public IViewModel GetViewModel()
    {
        return ViewModel;
    }

    /// <summary>
    /// The start transform itself is checked first; a null start or no match up to the root returns
    /// null.
    /// </summary>
    IViewModel FindViewModel(Transform start)
    {
        for (Transform traverser = start; traverser != null; traverser = traverser.parent)
        {
            var viewModel = traverser.GetComponent(typeof(IViewModel)) as IViewModel;
            if (viewModel != null)
            {
                return viewModel;
            }
        }

        return null;
    }

	
	public virtual void Invoke(string functionName)
	{
        InvokeCore(transform, ViewModel, functionName);
    }

    public virtual void Invoke(string functionName, params object[] parameters)
	{
        InvokeCore(transform, ViewModel, functionName, parameters);
    }

    /// <summary>
    /// vm must be non-null, because the reflection branch calls vm.GetType().
    /// </summary>
    protected void InvokeCore(Transform ownerTransform, IViewModel vm, string functionName, object[] parameters = null)
    {
        IInvoke invokeVM = vm as IInvoke;
        if (invokeVM != null)
        {
            invokeVM.Invoke(functionName, parameters);
        }
        else
        {
            Type t = vm.GetType();

            // If several public overloads share this name, GetMethod throws
            // AmbiguousMatchException.
            MethodInfo mi = t.GetMethod(functionName);

            if (mi != null)
            {
                mi.Invoke(vm, parameters);
            }
            else
            {
                // Each recursion moves ownerTransform up one level, so the walk ends at the root.
                // A view model above the owner may be tried again until the owner climbs past it.
                IViewModel next = FindViewModel(ownerTransform.parent);
                if (next != null)
                {
                    InvokeCore(ownerTransform.parent, next, functionName, parameters);
                }
            }
        }
    }
}
