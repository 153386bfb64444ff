using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using renrelio.vbecs.BOL;

namespace renrelio.vbecs.GUI
{
    /// <summary>
    /// Asks for the comment that overrides an exception.
    /// </summary>
    public class DlgOverrideComment : Form
    {
        private readonly TextBox _comment = new TextBox { Multiline = true, Dock = DockStyle.Fill };

        public DlgOverrideComment(string caption, string message, string cannedCommentCategory)
        {
            Text = caption;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(_comment);
            Controls.Add(new Label { Text = message, Dock = DockStyle.Top, Height = 60 });
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Comment => _comment.Text;
    }

    /// <summary>
    /// Reflex test ordering for the specimen's ordered tests and components, in plain form: it
    /// lists what it is given and is usable (not read only) when there are tests.
    /// </summary>
    public class FrmOrderSpecimenReflex : VbecsBaseForm
    {
        public FrmOrderSpecimenReflex(ArrayList orderedTests, ArrayList orderedComponents, ref bool readOnly)
        {
            Text = "VBECS - Order Reflex Tests";
            var list = new ListBox { Dock = DockStyle.Fill };
            list.Items.AddRange(orderedTests.Cast<OrderedTest>().Select(t => (object)t.OrderableTest).ToArray());
            list.Items.AddRange(orderedComponents.Cast<OrderedComponent>().Select(c => (object)("Component " + c.OrderedComponentGuid)).ToArray());
            Controls.Add(list);
            readOnly = orderedTests.Count == 0;
        }
    }

    /// <summary>
    /// Special instructions and transfusion requirements of the patient, in plain form; Abort
    /// when the patient is not on record.
    /// </summary>
    public class FrmDefineTransfusionReqs : VbecsBaseForm
    {
        public FrmDefineTransfusionReqs(Patient patient)
        {
            Text = "VBECS - Special Instructions and Transfusion Requirements: " + patient.LastName + ", " + patient.FirstName;
            if (string.IsNullOrEmpty(patient.DisplayPatientID))
                DialogResult = DialogResult.Abort;
        }
    }

    /// <summary>
    /// Caution tags of the patient's crossmatched units, in plain form listing the units.
    /// </summary>
    public class FrmPrintCautionTagByPatient : VbecsBaseForm
    {
        public FrmPrintCautionTagByPatient(Patient patient, ArrayList bloodUnitGuids)
        {
            Text = "VBECS - Caution Tags: " + patient.LastName + ", " + patient.FirstName;
            var list = new ListBox { Dock = DockStyle.Fill };
            list.Items.AddRange(bloodUnitGuids.Cast<object>().ToArray());
            Controls.Add(list);
            IsValid = bloodUnitGuids.Count > 0;
        }

        public bool IsValid { get; }
    }
}
