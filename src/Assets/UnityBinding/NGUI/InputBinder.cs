/*
 * Declares an NGUI binder that adds nothing to Binder and only inherits its view-model lookup and
 * invocation.
 */
using UnityEngine;
using System.Reflection;
using GalsaNia.Core.Messages;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;


namespace Assets.UnityBinding.NGUI {
    public class InputBinder : Binder {

    }
}
