/*
 * Park manager that is IInitializable and also has an Initialize overload taking a callback. It
 * resizes the park, exposes park data and total visitors, and takes park state updates.
 */
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.ValueObjects;
using System;

namespace GalsaNia.Quatatia.Park
{
    public interface IParkManager : IInitializable
    {
        void ResizePark(VOPark newData);

        VOPark ParkData { get; }

        int TotalVisitors { get; }

        void UpdateParkState(ParkState _mainParkState);

        void Initialize(Action callback);
    }
}
