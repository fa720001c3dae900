/*
 * Collects a class name, a class type from a fixed list and a RegEx search expression, and returns
 * them as a ClassTypes only when OK passes validation.
 */
using BelroLio.Common;
using System;
using System.Windows.Forms;

namespace BelroLio.UI
{
    public partial class DataClassType : Form
    {
        /// <summary>
        /// The class type entered, set only when the dialog closes with OK.
        /// </summary>
        public ClassTypes SelectedClassType { get; private set; }

        public DataClassType()
        {
            InitializeComponent();
            // Preselecting the first item keeps cmbClassType.Text non-empty, so ClassType defaults
            // to "PII".
            cmbClassType.SelectedIndex = 0;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtClassName.Text) || string.IsNullOrWhiteSpace(txtPattern.Text))
            {
                MessageBox.Show("Please enter a class name and a RegEx search expression.");
                // Leaving DialogResult unset keeps the dialog open for correction.
                return;
            }

            SelectedClassType = new ClassTypes
            {
                ClassName = txtClassName.Text.Trim(),
                ClassType = cmbClassType.Text,
                Pattern = txtPattern.Text.Trim()
            };
            // btnOK has no DialogResult of its own, so only this line closes the dialog with OK.
            DialogResult = DialogResult.OK;
        }
    }
}
