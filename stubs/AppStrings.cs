// The screens' string resources, absent from these sources. The properties hold plain text, as
// their names say. The methods are stand-ins for strings that the owner keeps hidden: this file
// decodes nothing and holds no text of theirs, and each method returns its own name.
namespace DayCareRecordingPelviTor.Resources
{
    internal static class AppStrings
    {
        public static string AdminLbl_Search => "Search";
        public static string AdminLbl_Status => "Status";
        public static string All => "All";
        public static string Btn_Add => "Add";
        public static string Btn_Edit => "Edit";
        public static string Cal_Invoice => "Invoice";
        public static string Col_Child => "Child";
        public static string DlgPdfExt => ".pdf";
        public static string DlgPdfFilter => "PDF files (*.pdf)|*.pdf";
        public static string Form_Created => "Created";
        public static string Form_ServicePeriod => "Service Period";
        public static string Form_To => "To";
        public static string MsgLimitInvoice => "The trial invoice limit has been reached. Activate a licence to create more invoices.";
        public static string MsgReadOnlyEdit => "Read-only mode. Editing is disabled until the product is activated.";
        public static string Title_License => "License";
        public static string Title_Notice => "Notice";

        public static string B_01() { return nameof(B_01); }
        public static string B_02() { return nameof(B_02); }
        public static string B_03() { return nameof(B_03); }
        public static string B_04() { return nameof(B_04); }
        public static string B_05() { return nameof(B_05); }
        public static string B_06() { return nameof(B_06); }
        public static string B_07() { return nameof(B_07); }
        public static string B_08() { return nameof(B_08); }
        public static string B_09() { return nameof(B_09); }
        public static string B_10() { return nameof(B_10); }
        public static string B_11() { return nameof(B_11); }
        public static string B_12() { return nameof(B_12); }
        public static string B_13() { return nameof(B_13); }
        public static string B_14() { return nameof(B_14); }
        public static string B_15() { return nameof(B_15); }
        public static string B_16() { return nameof(B_16); }
        public static string B_17() { return nameof(B_17); }
        public static string C_01() { return nameof(C_01); }
        public static string C_02() { return nameof(C_02); }
        public static string C_03() { return nameof(C_03); }
        public static string C_04() { return nameof(C_04); }
        public static string C_05() { return nameof(C_05); }
        public static string C_07() { return nameof(C_07); }
        public static string C_08() { return nameof(C_08); }
        public static string C_09() { return nameof(C_09); }
        public static string C_10() { return nameof(C_10); }
        public static string C_11() { return nameof(C_11); }
        public static string C_12() { return nameof(C_12); }
        public static string D_01() { return nameof(D_01); }
        public static string D_02() { return nameof(D_02); }
        public static string D_03() { return nameof(D_03); }
        public static string D_04() { return nameof(D_04); }
        public static string D_05() { return nameof(D_05); }
        public static string D_06() { return nameof(D_06); }
        public static string D_07() { return nameof(D_07); }
        public static string D_08() { return nameof(D_08); }
        public static string D_09() { return nameof(D_09); }
        public static string D_10() { return nameof(D_10); }
        public static string D_11() { return nameof(D_11); }
        public static string D_12() { return nameof(D_12); }
        public static string FontPrimary() { return nameof(FontPrimary); }
    }
}
