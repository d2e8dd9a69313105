// Replacement of the Docs.Word document component, which can't be had: what the readers share.
using System;
using System.Drawing;
using System.IO;

namespace Docs.Word
{
    static class Build
    {
        // The run of a field from its instruction and result runs; FF holds the form field data
        internal static Textrun Field(string Code, TextrunList Result, FormField FF, TextStyle TS)
        {
            Code = Code.Trim();
            string Kind = Code.Split(' ')[0].ToUpperInvariant();
            Textrun R = new Textrun(Result.Text) { Style = Result.Count > 0 ? Result[0].Style : TS };
            if (Kind == "HYPERLINK")
            {
                R.Type = TextrunType.Hyperlink;
                string[] Parts = Code.Split('"');
                R.Fields.Hyperlink = new Hyperlink { Link = Parts.Length > 1 ? Parts[1] : Code.Substring(9).Trim(), Textruns = Result };
            }
            else if (Kind == "FORMTEXT" || Kind == "FORMCHECKBOX" || Kind == "FORMDROPDOWN")
            {
                FF.Type = Kind == "FORMTEXT" ? FormFieldType.TextBox : Kind == "FORMCHECKBOX" ? FormFieldType.CheckBox : FormFieldType.DropDown;
                if (Result.Count == 0)
                {
                    string Item = FF.DropDown.CurrentItemIndex < FF.DropDown.DropList.Count ? FF.DropDown.DropList[FF.DropDown.CurrentItemIndex] : "";
                    Result.Add(new Textrun(Item) { Style = TS });
                }
                FF.Textruns = Result;
                R.Text = Result.Text;
                R.Type = TextrunType.FormField;
                R.Fields.FormField = FF;
            }
            else
            {
                R.Type = TextrunType.Field;
                R.Fields.Field = new CommonField { Type = Kind, Instruction = Code, Textruns = Result };
            }
            return R;
        }

        // Image from the bytes of a picture; Type is its format (png, jpeg, emf, wmf, ...)
        internal static Image Image(byte[] Data, string Type)
        {
            Image IM = new Image { ImageType = Type };
            try
            {
                if (Type == "emf" || Type == "wmf") IM.Metafile = new System.Drawing.Imaging.Metafile(new MemoryStream(Data));
                else IM.Bitmap = new Bitmap(new MemoryStream(Data));
                System.Drawing.Image I = (System.Drawing.Image)IM.Bitmap ?? IM.Metafile;
                IM.Width = I.Width * 72f / I.HorizontalResolution;
                IM.Height = I.Height * 72f / I.VerticalResolution;
            }
            catch (Exception)
            {
            }
            return IM;
        }
    }
}
