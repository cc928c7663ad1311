using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls
{
    /// <summary>
    /// A name and value list shared by the views that show a server's properties.
    /// </summary>
    internal class PropertyViewControl : UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ListView listView;

        public PropertyViewControl()
        {
            listView = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                HeaderStyle = ColumnHeaderStyle.Nonclickable,
                Sorting = SortOrder.Ascending
            };
            listView.Columns.Add("Property", 220);
            listView.Columns.Add("Value", 420);
            Controls.Add(listView);
        }

        public SortOrder Sorting
        {
            get { return listView.Sorting; }
            set { listView.Sorting = value; }
        }

        /// <summary>
        /// Adds one row; a category row is a heading, shown in bold.
        /// </summary>
        public void Add(string name, string value, bool isCategory)
        {
            log.Trace();
            var item = new ListViewItem(new[] { name, value });
            if (isCategory)
            {
                item.Font = new Font(listView.Font, FontStyle.Bold);
            }
            listView.Items.Add(item);
        }

        /// <summary>
        /// Adds one row per public field of an answer, named as the field with '_' shown as ' '.
        /// </summary>
        public void AddFields(object data)
        {
            log.Trace();
            foreach (var field in data.GetType().GetFields())
            {
                Add(field.Name.Replace('_', ' '), System.Convert.ToString(field.GetValue(data)), false);
            }
        }

        public void Clear()
        {
            log.Trace();
            listView.Items.Clear();
        }
    }
}
