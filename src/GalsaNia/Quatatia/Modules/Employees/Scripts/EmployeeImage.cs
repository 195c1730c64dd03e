/*
 * Shows an employee's picture. A normal-quality employee gets one sprite, and any other quality
 * gets a team of three sprites. Sprite names are "worker_" plus the type string, the same names
 * the purchase popup uses. Setting Employee redraws at once.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeImage : MonoBehaviour
    {
        public UISprite EmployeeSingle;
        public GameObject EmployeeTeam;
        public UISprite EmployeeTeamLeft;
        public UISprite EmployeeTeamMiddle;
        public UISprite EmployeeTeamRight;

        private IEmployee _employee;

        public IEmployee Employee
        {
            get { return _employee; }
            set
            {
                _employee = value;
                Refresh();
            }
        }

        /// <summary>
        /// The employee must be set, because its quality is read first. Each branch switches both
        /// the single sprite and the team object, so only one of them is visible.
        /// </summary>
        private void Refresh()
        {
            if (_employee.Quality == EmployeeQuality.QUALITY_NORMAL)
            {
                EmployeeSingle.spriteName = "worker_" + _employee.Type;
                EmployeeSingle.gameObject.SetActive(true);
                EmployeeTeam.SetActive(false);
            }
            else
            {
                EmployeeTeamLeft.spriteName = "worker_" + _employee.Type;
                EmployeeTeamMiddle.spriteName = "worker_" + _employee.Type;
                EmployeeTeamRight.spriteName = "worker_" + _employee.Type;
                EmployeeSingle.gameObject.SetActive(false);
                EmployeeTeam.SetActive(true);
            }
        }
    }
}
