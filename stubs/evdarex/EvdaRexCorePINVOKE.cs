// Stand-in for the CAD Exchanger SDK's native layer evdarex.EvdaRexCorePINVOKE (SWIG P/Invoke class of the CAD SDK): no native library; objects are
// opaque handles, queries answer empty, and no native exception is ever pending. The licence is never activated (see LicenseManager).
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace evdarex
{
    public static partial class EvdaRexCorePINVOKE
    {
        private static long _nextHandle = 0x10000;

        /// <summary>A fresh opaque handle for a newly created native object.</summary>
        private static IntPtr NewHandle() => (IntPtr)Interlocked.Increment(ref _nextHandle);

        /// <summary>Exceptions raised on the native side wait here until the wrapper rethrows them.</summary>
        public static class SWIGPendingException
        {
            [ThreadStatic] private static Exception _pending;

            public static bool Pending => _pending != null;

            public static void Set(Exception e) => _pending = e;

            public static Exception Retrieve()
            {
                var e = _pending;
                _pending = null;
                return e;
            }
        }

        public static IntPtr BaseError_EvaluationLimit_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr BaseError_MissingFile_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr BaseError_MissingModel_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr BaseError_MissingModule_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr BaseError_UnexpectedFormat_FormatName(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr BaseError_UnexpectedFormat_SWIGUpcast(IntPtr arg0) => arg0;

        public static int BaseError_UnexpectedProcessExit_ExitCode(HandleRef arg0) => 0;

        public static IntPtr BaseError_UnexpectedProcessExit_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr BaseError_UnsupportedFileVariant_FileVariant(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr BaseError_UnsupportedFileVariant_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr BaseError_UnsupportedFileVariant_SupportedVariants(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr BaseError_UnsupportedVersion_FileVersion(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr BaseError_UnsupportedVersion_MaxSupportedVersion(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr BaseError_UnsupportedVersion_MinSupportedVersion(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr BaseError_UnsupportedVersion_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr Base_Exception_What(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr Base_ExportError_Context(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr Base_ExportError_Message(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr Base_ExportError_Shape(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr Base_ImportError_Context(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr Base_ImportError_Message(HandleRef arg0) => IntPtr.Zero;

        public static void Base_LoggerAppender_director_connect(HandleRef arg0, Delegate arg1) { }

        public static bool Base_Logger_CanAccept(HandleRef arg0, int arg1) => false;

        public static int Base_Logger_GetLevel(HandleRef arg0) => 0;

        public static IntPtr Base_Logger_GlobalInstanceImpl() => IntPtr.Zero;

        public static void Base_Logger_RegisterImpl__SWIG_0(HandleRef arg0, HandleRef arg1, int arg2, int arg3) { }

        public static void Base_Logger_RegisterImpl__SWIG_1(HandleRef arg0, HandleRef arg1, int arg2) { }

        public static void Base_Logger_RegisterImpl__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static void Base_Logger_SetLevel(HandleRef arg0, int arg1) { }

        public static void Base_Logger_UnregisterImpl(HandleRef arg0, HandleRef arg1) { }

        public static uint Base_PublicObjectHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static bool Base_PublicObject_IsEqual(HandleRef arg0, HandleRef arg1) => false;

        public static bool Base_PublicObject_IsNotEqual(HandleRef arg0, HandleRef arg1) => false;

        public static bool Base_PublicObject_IsNull(HandleRef arg0) => false;

        public static void Base_PublicObject_Nullify(HandleRef arg0) { }

        public static bool Base_ReaderParameters_DelayedConversion__SWIG_0(HandleRef arg0) => false;

        public static bool Base_ReaderParameters_ReadDrawing__SWIG_0(HandleRef arg0) => false;

        public static bool Base_ReaderParameters_ReadPMI__SWIG_0(HandleRef arg0) => false;

        public static bool Base_ReaderParameters_SaveExternalReferencePaths__SWIG_0(HandleRef arg0) => false;

        public static void Base_ReaderParameters_SetDelayedConversion(HandleRef arg0, bool arg1) { }

        public static void Base_ReaderParameters_SetLengthUnit(HandleRef arg0, int arg1) { }

        public static void Base_ReaderParameters_SetReadDrawing(HandleRef arg0, bool arg1) { }

        public static void Base_ReaderParameters_SetReadPMI(HandleRef arg0, bool arg1) { }

        public static void Base_ReaderParameters_SetSaveExternalReferencePaths(HandleRef arg0, bool arg1) { }

        public static bool Base_ReaderStatistics_ErrorIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr Base_ReaderStatistics_ErrorIterator_Next(HandleRef arg0) => IntPtr.Zero;

        public static bool Base_ReaderStatistics_MissingExternalReferencesIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr Base_ReaderStatistics_MissingExternalReferencesIterator_Next(HandleRef arg0) => IntPtr.Zero;

        public static bool Base_Reader_ReadFile(HandleRef arg0, HandleRef arg1) => false;

        public static void Base_Reader_SetProgressStatus(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr Base_Reader_Statistics(HandleRef arg0) => IntPtr.Zero;

        public static bool Base_Reader_Transfer__SWIG_0(HandleRef arg0, HandleRef arg1) => false;

        public static bool Base_Reader_Transfer__SWIG_1(HandleRef arg0, HandleRef arg1) => false;

        public static bool Base_Settings_BoolValue(HandleRef arg0, int arg1, bool arg2) => false;

        public static IntPtr Base_Settings_Default() => IntPtr.Zero;

        public static double Base_Settings_DoubleValue(HandleRef arg0, int arg1, double arg2) => 0;

        public static int Base_Settings_IntValue(HandleRef arg0, int arg1, int arg2) => 0;

        public static void Base_Settings_SetValue__SWIG_0(HandleRef arg0, int arg1, int arg2) { }

        public static void Base_Settings_SetValue__SWIG_1(HandleRef arg0, int arg1, double arg2) { }

        public static void Base_Settings_SetValue__SWIG_2(HandleRef arg0, int arg1, bool arg2) { }

        public static void Base_Settings_SetValue__SWIG_3(HandleRef arg0, int arg1, HandleRef arg2) { }

        public static IntPtr Base_Settings_StringValue(HandleRef arg0, int arg1, HandleRef arg2) => IntPtr.Zero;

        public static uint Base_UTF16StringHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static void Base_UTF16String_Clear(HandleRef arg0) { }

        public static string Base_UTF16String_Data(HandleRef arg0) => string.Empty;

        public static bool Base_UTF16String_IsEmpty(HandleRef arg0) => false;

        public static bool Base_UTF16String_IsEqual(HandleRef arg0, HandleRef arg1) => false;

        public static bool Base_UTF16String_IsNotEqual(HandleRef arg0, HandleRef arg1) => false;

        public static uint Base_UTF16String_Length(HandleRef arg0) => 0;

        public static bool Base_Uuid_IsNull(HandleRef arg0) => false;

        public static byte Base_Uuid_Value(HandleRef arg0, uint arg1) => 0;

        public static void ModelCheck_EdgeToleranceProblem_Accept(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelCheck_EdgeToleranceProblem_Face(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelCheck_EdgeToleranceProblem_SWIGSmartPtrUpcast(IntPtr arg0) => IntPtr.Zero;

        public static bool ModelCheck_EdgeToleranceProblem_SegmentIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr ModelCheck_EdgeToleranceProblem_SegmentIterator_Next(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelCheck_EdgeToleranceProblem_Segments(HandleRef arg0) => IntPtr.Zero;

        public static void ModelCheck_IntersectionProblem_Accept(HandleRef arg0, HandleRef arg1) { }

        public static bool ModelCheck_IntersectionProblem_PointIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr ModelCheck_IntersectionProblem_PointIterator_Next(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelCheck_IntersectionProblem_Points(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelCheck_IntersectionProblem_SWIGSmartPtrUpcast(IntPtr arg0) => IntPtr.Zero;

        public static bool ModelCheck_ModelChecker_Check__SWIG_0(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelCheck_ModelChecker_Check__SWIG_1(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelCheck_ModelChecker_Check__SWIG_2(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelCheck_ModelChecker_Check__SWIG_3(HandleRef arg0, HandleRef arg1) => false;

        public static int ModelCheck_ModelChecker_NumberOfErrors(HandleRef arg0, int arg1) => 0;

        public static void ModelCheck_OverlapProblem_Accept(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelCheck_OverlapProblem_Edge1(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelCheck_OverlapProblem_Edge2(HandleRef arg0) => IntPtr.Zero;

        public static double ModelCheck_OverlapProblem_ReqDistance(HandleRef arg0) => 0;

        public static IntPtr ModelCheck_OverlapProblem_SWIGSmartPtrUpcast(IntPtr arg0) => IntPtr.Zero;

        public static bool ModelCheck_OverlapProblem_SegmentIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr ModelCheck_OverlapProblem_SegmentIterator_Next(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelCheck_OverlapProblem_Segments(HandleRef arg0) => IntPtr.Zero;

        public static void ModelCheck_PCurveContinuityProblem_Accept(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelCheck_PCurveContinuityProblem_PCurve(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelCheck_PCurveContinuityProblem_SWIGSmartPtrUpcast(IntPtr arg0) => IntPtr.Zero;

        public static void ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_3(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_4(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_5(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_6(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_7(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_8(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_Visit__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_Visit__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_Visit__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_Visit__SWIG_3(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_Visit__SWIG_4(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_Visit__SWIG_5(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_Visit__SWIG_6(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_Visit__SWIG_7(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_Visit__SWIG_8(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_ProblemVisitor_director_connect(HandleRef arg0, Delegate arg1, Delegate arg2, Delegate arg3, Delegate arg4, Delegate arg5, Delegate arg6, Delegate arg7, Delegate arg8, Delegate arg9) { }

        public static void ModelCheck_SizeProblem_Accept(HandleRef arg0, HandleRef arg1) { }

        public static double ModelCheck_SizeProblem_ActualSize(HandleRef arg0) => 0;

        public static double ModelCheck_SizeProblem_ReqSize(HandleRef arg0) => 0;

        public static IntPtr ModelCheck_SizeProblem_SWIGSmartPtrUpcast(IntPtr arg0) => IntPtr.Zero;

        public static void ModelCheck_SurfaceContinuityProblem_Accept(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelCheck_SurfaceContinuityProblem_SWIGSmartPtrUpcast(IntPtr arg0) => IntPtr.Zero;

        public static IntPtr ModelCheck_SurfaceContinuityProblem_Surface(HandleRef arg0) => IntPtr.Zero;

        public static void ModelCheck_ToleranceProblem_Accept(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelCheck_ToleranceProblem_SWIGSmartPtrUpcast(IntPtr arg0) => IntPtr.Zero;

        public static double ModelCheck_ToleranceProblem_StoredTolerance(HandleRef arg0) => 0;

        public static int ModelCheck_ToleranceProblem_SubType(HandleRef arg0) => 0;

        public static void ModelCheck_TopologyProblem_Accept(HandleRef arg0, HandleRef arg1) { }

        public static int ModelCheck_TopologyProblem_Reason(HandleRef arg0) => 0;

        public static IntPtr ModelCheck_TopologyProblem_SWIGSmartPtrUpcast(IntPtr arg0) => IntPtr.Zero;

        public static IntPtr ModelCheck_TopologyProblem_Shapes(HandleRef arg0) => IntPtr.Zero;

        public static void ModelCheck_VertexToleranceProblem_Accept(HandleRef arg0, HandleRef arg1) { }

        public static double ModelCheck_VertexToleranceProblem_ReqTolerance(HandleRef arg0) => 0;

        public static IntPtr ModelCheck_VertexToleranceProblem_SWIGSmartPtrUpcast(IntPtr arg0) => IntPtr.Zero;

        public static int ModelCheck_XmlReportGenerator_BRepCheckerMode_All_get() => 0;

        public static int ModelCheck_XmlReportGenerator_BRepCheckerMode_ByLevel_get() => 0;

        public static int ModelCheck_XmlReportGenerator_BRepCheckerMode_ByShape_get() => 0;

        public static int ModelCheck_XmlReportGenerator_BRepCheckerMode_Contents_get() => 0;

        public static int ModelCheck_XmlReportGenerator_BRepCheckerMode_Tools_get() => 0;

        public static bool ModelCheck_XmlReportGenerator_Dump(HandleRef arg0) => false;

        public static bool ModelCheck_XmlReportGenerator_Generate__SWIG_0(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelCheck_XmlReportGenerator_Generate__SWIG_1(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelCheck_XmlReportGenerator_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelCheck_XmlReportGenerator_SetBRepCheckerMode(HandleRef arg0, int arg1) { }

        public static uint ModelData_AppearanceHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static void ModelData_Appearance_Add(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Appearance_CopyAndCombineWith(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Appearance_CopyAndOverrideWith(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Appearance_GenericColor(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_Appearance_GetTypeId() => 0;

        public static bool ModelData_Appearance_HasLineProperties(HandleRef arg0) => false;

        public static bool ModelData_Appearance_IsEqual(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_Appearance_LineProperties(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Appearance_Material(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Appearance_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_Appearance_SetTextureSet(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Appearance_Set__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Appearance_Set__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Appearance_Set__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Appearance_Set__SWIG_3(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Appearance_Set__SWIG_4(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Appearance_TextureSet(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_Appearance_ToColor(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Appearance_ToMaterial(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_Assembly_AddInstance__SWIG_0(HandleRef arg0, HandleRef arg1, HandleRef arg2) => IntPtr.Zero;

        public static IntPtr ModelData_Assembly_AddInstance__SWIG_1(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static IntPtr ModelData_Assembly_AddInstance__SWIG_2(HandleRef arg0, HandleRef arg1, HandleRef arg2, HandleRef arg3) => IntPtr.Zero;

        public static IntPtr ModelData_Assembly_AddInstance__SWIG_3(HandleRef arg0, HandleRef arg1, HandleRef arg2) => IntPtr.Zero;

        public static void ModelData_Assembly_AddInstance__SWIG_4(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Assembly_Cast(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_Assembly_GetTypeId() => 0;

        public static uint ModelData_Assembly_NumberOfInstances(HandleRef arg0) => 0;

        public static bool ModelData_Assembly_RemoveInstance(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_Assembly_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_Axis1Placement_Direction(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_Axis1Placement_IsCoaxial__SWIG_0(HandleRef arg0, HandleRef arg1, double arg2, double arg3, bool arg4) => false;

        public static bool ModelData_Axis1Placement_IsCoaxial__SWIG_1(HandleRef arg0, HandleRef arg1, double arg2, double arg3) => false;

        public static IntPtr ModelData_Axis1Placement_Location(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Axis1Placement_Mirror__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Axis1Placement_Mirror__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Axis1Placement_Mirror__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Axis1Placement_OX() => IntPtr.Zero;

        public static IntPtr ModelData_Axis1Placement_OY() => IntPtr.Zero;

        public static IntPtr ModelData_Axis1Placement_OZ() => IntPtr.Zero;

        public static void ModelData_Axis1Placement_Rotate(HandleRef arg0, HandleRef arg1, double arg2) { }

        public static IntPtr ModelData_Axis1Placement_Rotated(HandleRef arg0, HandleRef arg1, double arg2) => IntPtr.Zero;

        public static void ModelData_Axis1Placement_Transform(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Axis1Placement_Transformed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static void ModelData_Axis1Placement_Translate(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Axis1Placement_Translated(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static IntPtr ModelData_Axis2Placement2d_Location(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Axis2Placement2d_XDirection(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Axis2Placement2d_YDirection(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Axis2Placement_Axis(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Axis2Placement_Location(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Axis2Placement_Mirror__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Axis2Placement_Mirror__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Axis2Placement_Mirror__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Axis2Placement_Rotate(HandleRef arg0, HandleRef arg1, double arg2) { }

        public static IntPtr ModelData_Axis2Placement_Rotated(HandleRef arg0, HandleRef arg1, double arg2) => IntPtr.Zero;

        public static void ModelData_Axis2Placement_Transform(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Axis2Placement_Transformed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static void ModelData_Axis2Placement_Translate(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Axis2Placement_Translated(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static IntPtr ModelData_Axis2Placement_XDirection(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Axis2Placement_XOY() => IntPtr.Zero;

        public static IntPtr ModelData_Axis2Placement_YDirection(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Axis2Placement_YOZ() => IntPtr.Zero;

        public static IntPtr ModelData_Axis2Placement_ZOX() => IntPtr.Zero;

        public static IntPtr ModelData_Axis3Placement_Axis(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_Axis3Placement_IsRightHanded(HandleRef arg0) => false;

        public static IntPtr ModelData_Axis3Placement_Location(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Axis3Placement_Mirror__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Axis3Placement_Mirror__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Axis3Placement_Mirror__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Axis3Placement_Rotate(HandleRef arg0, HandleRef arg1, double arg2) { }

        public static IntPtr ModelData_Axis3Placement_Rotated(HandleRef arg0, HandleRef arg1, double arg2) => IntPtr.Zero;

        public static void ModelData_Axis3Placement_Transform(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Axis3Placement_Transformed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static void ModelData_Axis3Placement_Translate(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Axis3Placement_Translated(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static IntPtr ModelData_Axis3Placement_XDirection(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Axis3Placement_YDirection(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_BIMBaseObject_Accept(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_BIMBaseObject_Name(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BIMBaseObject_Properties(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BIMBaseObject_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_BIMBaseObject_SetName(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_BIMBaseObject_SetUuid(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_BIMBaseObject_Uuid(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_BIMConstructionElement_CompareType(HandleRef arg0) => false;

        public static IntPtr ModelData_BIMConstructionElement_SWIGUpcast(IntPtr arg0) => arg0;

        public static bool ModelData_BIMElement_CompareType(HandleRef arg0) => false;

        public static IntPtr ModelData_BIMElement_SWIGUpcast(IntPtr arg0) => arg0;

        public static bool ModelData_BIMGeometryElement_CompareType(HandleRef arg0) => false;

        public static IntPtr ModelData_BIMGeometryElement_Geometry(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BIMGeometryElement_Material(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BIMGeometryElement_Prototype(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BIMGeometryElement_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_BIMGeometryElement_SetGeometry(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_BIMGeometryElement_SetMaterial(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_BIMGeometryElement_SetTransformation(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_BIMGeometryElement_Transformation(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_BIMWall_CompareType(HandleRef arg0) => false;

        public static int ModelData_BIMWall_GetSubType(HandleRef arg0) => 0;

        public static IntPtr ModelData_BIMWall_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_BIMWall_SetSubType(HandleRef arg0, int arg1) { }

        public static bool ModelData_BIMWindow_CompareType(HandleRef arg0) => false;

        public static int ModelData_BIMWindow_GetPartitioningType(HandleRef arg0) => 0;

        public static int ModelData_BIMWindow_GetSubType(HandleRef arg0) => 0;

        public static IntPtr ModelData_BIMWindow_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_BIMWindow_SetPartitioningType(HandleRef arg0, int arg1) { }

        public static void ModelData_BIMWindow_SetSubType(HandleRef arg0, int arg1) { }

        public static int ModelData_BIMWriterParameters_FileFormat(HandleRef arg0) => 0;

        public static IntPtr ModelData_BIMWriterParameters_GeometryWriterParameters(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_BIMWriterParameters_SetFileFormat(HandleRef arg0, int arg1) { }

        public static void ModelData_BIMWriterParameters_SetGeometryWriterParameters(HandleRef arg0, HandleRef arg1) { }

        public static uint ModelData_BaseObjectHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static bool ModelData_BaseObject_IsEqual(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_BaseObject_IsNull(HandleRef arg0) => false;

        public static IntPtr ModelData_BaseObject_Name(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_BaseObject_Nullify(HandleRef arg0) { }

        public static void ModelData_BaseObject_SetName(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_BaseObject_SetUuid(HandleRef arg0, HandleRef arg1) { }

        public static int ModelData_BaseObject_TypeId(HandleRef arg0) => 0;

        public static IntPtr ModelData_BaseObject_Uuid(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BezierCurve2d_Cast(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_BezierCurve2d_Degree(HandleRef arg0) => 0;

        public static int ModelData_BezierCurve2d_NumberOfPoles(HandleRef arg0) => 0;

        public static IntPtr ModelData_BezierCurve2d_Pole(HandleRef arg0, int arg1) => IntPtr.Zero;

        public static IntPtr ModelData_BezierCurve2d_Poles(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BezierCurve2d_SWIGUpcast(IntPtr arg0) => arg0;

        public static double ModelData_BezierCurve2d_Weight(HandleRef arg0, int arg1) => 0;

        public static IntPtr ModelData_BezierCurve2d_Weights(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BezierCurve_Cast(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_BezierCurve_Degree(HandleRef arg0) => 0;

        public static int ModelData_BezierCurve_NumberOfPoles(HandleRef arg0) => 0;

        public static IntPtr ModelData_BezierCurve_Pole(HandleRef arg0, int arg1) => IntPtr.Zero;

        public static IntPtr ModelData_BezierCurve_Poles(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BezierCurve_SWIGUpcast(IntPtr arg0) => arg0;

        public static double ModelData_BezierCurve_Weight(HandleRef arg0, int arg1) => 0;

        public static IntPtr ModelData_BezierCurve_Weights(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BezierSurface_Cast(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_BezierSurface_NumberOfUPoles(HandleRef arg0) => 0;

        public static int ModelData_BezierSurface_NumberOfVPoles(HandleRef arg0) => 0;

        public static IntPtr ModelData_BezierSurface_Pole(HandleRef arg0, int arg1, int arg2) => IntPtr.Zero;

        public static IntPtr ModelData_BezierSurface_Poles(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BezierSurface_SWIGUpcast(IntPtr arg0) => arg0;

        public static int ModelData_BezierSurface_UDegree(HandleRef arg0) => 0;

        public static int ModelData_BezierSurface_VDegree(HandleRef arg0) => 0;

        public static double ModelData_BezierSurface_Weight(HandleRef arg0, int arg1, int arg2) => 0;

        public static IntPtr ModelData_BezierSurface_Weights(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BodyList_Access(HandleRef arg0, uint arg1) => IntPtr.Zero;

        public static void ModelData_BodyList_Append__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_BodyList_Append__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_BodyList_Cast__SWIG_0(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BodyList_Element(HandleRef arg0, uint arg1) => IntPtr.Zero;

        public static IntPtr ModelData_BodyList_First(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_BodyList_SWIGUpcast(IntPtr arg0) => arg0;

        public static uint ModelData_BodyList_Size(HandleRef arg0) => 0;

        public static bool ModelData_Body_Append(HandleRef arg0, HandleRef arg1) => false;

        public static int ModelData_Body_BodyType(HandleRef arg0) => 0;

        public static IntPtr ModelData_Body_Cast__SWIG_0(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Body_Create(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Body_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_Box_Add__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Box_Add__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Box_Center(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Box_Clear(HandleRef arg0) { }

        public static IntPtr ModelData_Box_Corner(HandleRef arg0, uint arg1) => IntPtr.Zero;

        public static void ModelData_Box_Enlarge__SWIG_0(HandleRef arg0, double arg1, double arg2, double arg3) { }

        public static void ModelData_Box_Enlarge__SWIG_1(HandleRef arg0, double arg1) { }

        public static IntPtr ModelData_Box_Enlarged__SWIG_0(HandleRef arg0, double arg1, double arg2, double arg3) => IntPtr.Zero;

        public static IntPtr ModelData_Box_Enlarged__SWIG_1(HandleRef arg0, double arg1) => IntPtr.Zero;

        public static bool ModelData_Box_Intersects(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Box_IsIn(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Box_IsInfinite(HandleRef arg0) => false;

        public static IntPtr ModelData_Box_MaxCorner__SWIG_0(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Box_MinCorner__SWIG_0(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Box_Multiplied(HandleRef arg0, double arg1) => IntPtr.Zero;

        public static void ModelData_Box_Multiply(HandleRef arg0, double arg1) { }

        public static double ModelData_Box_Range(HandleRef arg0, uint arg1) => 0;

        public static void ModelData_Box_SetRange(HandleRef arg0, uint arg1, double arg2, double arg3) { }

        public static void ModelData_Box_SetXRange(HandleRef arg0, double arg1, double arg2) { }

        public static void ModelData_Box_SetYRange(HandleRef arg0, double arg1, double arg2) { }

        public static void ModelData_Box_SetZRange(HandleRef arg0, double arg1, double arg2) { }

        public static void ModelData_Box_Transform(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Box_Transformed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static double ModelData_Box_XRange(HandleRef arg0) => 0;

        public static double ModelData_Box_YRange(HandleRef arg0) => 0;

        public static double ModelData_Box_ZRange(HandleRef arg0) => 0;

        public static uint ModelData_Curve2dHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static int ModelData_Curve2d_Continuity(HandleRef arg0) => 0;

        public static double ModelData_Curve2d_Curvature(HandleRef arg0, double arg1) => 0;

        public static void ModelData_Curve2d_D0(HandleRef arg0, double arg1, HandleRef arg2) { }

        public static void ModelData_Curve2d_D1(HandleRef arg0, double arg1, HandleRef arg2, HandleRef arg3) { }

        public static void ModelData_Curve2d_D2(HandleRef arg0, double arg1, HandleRef arg2, HandleRef arg3, HandleRef arg4) { }

        public static bool ModelData_Curve2d_DN(HandleRef arg0, double arg1, uint arg2, HandleRef arg3, HandleRef arg4) => false;

        public static void ModelData_Curve2d_Domain(HandleRef arg0, ref double arg1, ref double arg2) { }

        public static bool ModelData_Curve2d_IsEqual(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Curve2d_IsNull(HandleRef arg0) => false;

        public static bool ModelData_Curve2d_IsPeriodic(HandleRef arg0) => false;

        public static void ModelData_Curve2d_Normal(HandleRef arg0, double arg1, HandleRef arg2) { }

        public static void ModelData_Curve2d_Nullify(HandleRef arg0) { }

        public static IntPtr ModelData_Curve2d_Reversed(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Curve2d_Transform(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Curve2d_Transformed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static int ModelData_Curve2d_Type(HandleRef arg0) => 0;

        public static double ModelData_Curve2d_UMax(HandleRef arg0) => 0;

        public static double ModelData_Curve2d_UMin(HandleRef arg0) => 0;

        public static IntPtr ModelData_Curve2d_Value(HandleRef arg0, double arg1) => IntPtr.Zero;

        public static uint ModelData_CurveHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static int ModelData_Curve_Continuity(HandleRef arg0) => 0;

        public static double ModelData_Curve_Curvature(HandleRef arg0, double arg1) => 0;

        public static void ModelData_Curve_D0(HandleRef arg0, double arg1, HandleRef arg2) { }

        public static void ModelData_Curve_D1(HandleRef arg0, double arg1, HandleRef arg2, HandleRef arg3) { }

        public static void ModelData_Curve_D2(HandleRef arg0, double arg1, HandleRef arg2, HandleRef arg3, HandleRef arg4) { }

        public static bool ModelData_Curve_DN(HandleRef arg0, double arg1, uint arg2, HandleRef arg3, HandleRef arg4) => false;

        public static void ModelData_Curve_Domain(HandleRef arg0, ref double arg1, ref double arg2) { }

        public static bool ModelData_Curve_IsEqual(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Curve_IsNull(HandleRef arg0) => false;

        public static bool ModelData_Curve_IsPeriodic(HandleRef arg0) => false;

        public static void ModelData_Curve_Mirror__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Curve_Mirror__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Curve_Mirror__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Curve_Mirrored__SWIG_0(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static IntPtr ModelData_Curve_Mirrored__SWIG_1(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static IntPtr ModelData_Curve_Mirrored__SWIG_2(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static void ModelData_Curve_Normal(HandleRef arg0, double arg1, HandleRef arg2) { }

        public static void ModelData_Curve_Nullify(HandleRef arg0) { }

        public static IntPtr ModelData_Curve_Reversed(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Curve_Rotate(HandleRef arg0, HandleRef arg1, double arg2) { }

        public static IntPtr ModelData_Curve_Rotated(HandleRef arg0, HandleRef arg1, double arg2) => IntPtr.Zero;

        public static void ModelData_Curve_Scale(HandleRef arg0, HandleRef arg1, double arg2) { }

        public static IntPtr ModelData_Curve_Scaled(HandleRef arg0, HandleRef arg1, double arg2) => IntPtr.Zero;

        public static void ModelData_Curve_Transform(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Curve_Transformed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static void ModelData_Curve_Translate(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Curve_Translated(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static int ModelData_Curve_Type(HandleRef arg0) => 0;

        public static double ModelData_Curve_UMax(HandleRef arg0) => 0;

        public static double ModelData_Curve_UMin(HandleRef arg0) => 0;

        public static IntPtr ModelData_Curve_Value(HandleRef arg0, double arg1) => IntPtr.Zero;

        public static IntPtr ModelData_CylindricalSurface_Cast(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_CylindricalSurface_Radius(HandleRef arg0) => 0;

        public static IntPtr ModelData_CylindricalSurface_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_Direction2d_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_Direction2d_Transform(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Direction2d_Transformed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static IntPtr ModelData_Direction2d_XDir() => IntPtr.Zero;

        public static IntPtr ModelData_Direction2d_YDir() => IntPtr.Zero;

        public static IntPtr ModelData_Direction_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_Direction_Transform(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Direction_Transformed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static IntPtr ModelData_Direction_XDir() => IntPtr.Zero;

        public static IntPtr ModelData_Direction_YDir() => IntPtr.Zero;

        public static IntPtr ModelData_Direction_ZDir() => IntPtr.Zero;

        public static double ModelData_Directiond2d_Access__SWIG_0(HandleRef arg0, uint arg1) => 0;

        public static IntPtr ModelData_Directiond2d_Crossed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static double ModelData_Directiond2d_Dot(HandleRef arg0, HandleRef arg1) => 0;

        public static bool ModelData_Directiond2d_IsParallel(HandleRef arg0, HandleRef arg1, double arg2) => false;

        public static void ModelData_Directiond2d_Reverse(HandleRef arg0) { }

        public static IntPtr ModelData_Directiond2d_Reversed(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Directiond2d_Rotate(HandleRef arg0, double arg1) { }

        public static IntPtr ModelData_Directiond2d_Rotated(HandleRef arg0, double arg1) => IntPtr.Zero;

        public static void ModelData_Directiond2d_SetX(HandleRef arg0, double arg1) { }

        public static void ModelData_Directiond2d_SetY(HandleRef arg0, double arg1) { }

        public static double ModelData_Directiond2d_X__SWIG_0(HandleRef arg0) => 0;

        public static double ModelData_Directiond2d_Y__SWIG_0(HandleRef arg0) => 0;

        public static double ModelData_Directiond_Access__SWIG_0(HandleRef arg0, uint arg1) => 0;

        public static IntPtr ModelData_Directiond_Crossed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static double ModelData_Directiond_Dot(HandleRef arg0, HandleRef arg1) => 0;

        public static bool ModelData_Directiond_IsParallel(HandleRef arg0, HandleRef arg1, double arg2) => false;

        public static void ModelData_Directiond_Reverse(HandleRef arg0) { }

        public static IntPtr ModelData_Directiond_Reversed(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Directiond_Rotate(HandleRef arg0, HandleRef arg1, double arg2) { }

        public static IntPtr ModelData_Directiond_Rotated(HandleRef arg0, HandleRef arg1, double arg2) => IntPtr.Zero;

        public static void ModelData_Directiond_SetX(HandleRef arg0, double arg1) { }

        public static void ModelData_Directiond_SetY(HandleRef arg0, double arg1) { }

        public static void ModelData_Directiond_SetZ(HandleRef arg0, double arg1) { }

        public static double ModelData_Directiond_X__SWIG_0(HandleRef arg0) => 0;

        public static double ModelData_Directiond_Y__SWIG_0(HandleRef arg0) => 0;

        public static double ModelData_Directiond_Z__SWIG_0(HandleRef arg0) => 0;

        public static float ModelData_Directionf2d_Access__SWIG_0(HandleRef arg0, uint arg1) => 0;

        public static IntPtr ModelData_Directionf2d_Crossed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static float ModelData_Directionf2d_Dot(HandleRef arg0, HandleRef arg1) => 0;

        public static bool ModelData_Directionf2d_IsParallel(HandleRef arg0, HandleRef arg1, float arg2) => false;

        public static void ModelData_Directionf2d_Reverse(HandleRef arg0) { }

        public static IntPtr ModelData_Directionf2d_Reversed(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Directionf2d_Rotate(HandleRef arg0, double arg1) { }

        public static IntPtr ModelData_Directionf2d_Rotated(HandleRef arg0, double arg1) => IntPtr.Zero;

        public static void ModelData_Directionf2d_SetX(HandleRef arg0, float arg1) { }

        public static void ModelData_Directionf2d_SetY(HandleRef arg0, float arg1) { }

        public static float ModelData_Directionf2d_X__SWIG_0(HandleRef arg0) => 0;

        public static float ModelData_Directionf2d_Y__SWIG_0(HandleRef arg0) => 0;

        public static float ModelData_Directionf_Access__SWIG_0(HandleRef arg0, uint arg1) => 0;

        public static IntPtr ModelData_Directionf_Crossed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static float ModelData_Directionf_Dot(HandleRef arg0, HandleRef arg1) => 0;

        public static bool ModelData_Directionf_IsParallel(HandleRef arg0, HandleRef arg1, float arg2) => false;

        public static void ModelData_Directionf_Reverse(HandleRef arg0) { }

        public static IntPtr ModelData_Directionf_Reversed(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Directionf_Rotate(HandleRef arg0, HandleRef arg1, double arg2) { }

        public static IntPtr ModelData_Directionf_Rotated(HandleRef arg0, HandleRef arg1, double arg2) => IntPtr.Zero;

        public static void ModelData_Directionf_SetX(HandleRef arg0, float arg1) { }

        public static void ModelData_Directionf_SetY(HandleRef arg0, float arg1) { }

        public static void ModelData_Directionf_SetZ(HandleRef arg0, float arg1) { }

        public static float ModelData_Directionf_X__SWIG_0(HandleRef arg0) => 0;

        public static float ModelData_Directionf_Y__SWIG_0(HandleRef arg0) => 0;

        public static float ModelData_Directionf_Z__SWIG_0(HandleRef arg0) => 0;

        public static IntPtr ModelData_DrawingAngularDimension_AnglePoint(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_DrawingAngularDimension_DimensionArcPoint(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_DrawingAngularDimension_FirstReferencePoint(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_DrawingAngularDimension_GetTypeId() => 0;

        public static IntPtr ModelData_DrawingAngularDimension_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_DrawingAngularDimension_SecondReferencePoint(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_DrawingAngularDimension_SetAnglePoint(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingAngularDimension_SetDimensionArcPoint(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingAngularDimension_SetFirstReferencePoint(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingAngularDimension_SetSecondReferencePoint(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingCurveSet_AddCurve(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_DrawingCurveSet_Curve(HandleRef arg0, uint arg1) => IntPtr.Zero;

        public static int ModelData_DrawingCurveSet_GetTypeId() => 0;

        public static uint ModelData_DrawingCurveSet_NumberOfCurves(HandleRef arg0) => 0;

        public static IntPtr ModelData_DrawingCurveSet_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_DrawingDiametricDimension_DimensionEndPoint(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_DrawingDiametricDimension_FirstChordPoint(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_DrawingDiametricDimension_GetTypeId() => 0;

        public static IntPtr ModelData_DrawingDiametricDimension_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_DrawingDiametricDimension_SecondChordPoint(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_DrawingDiametricDimension_SetDimensionEndPoint(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingDiametricDimension_SetFirstChordPoint(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingDiametricDimension_SetSecondChordPoint(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingDiametricDimension_SetStartsFromCenter(HandleRef arg0, bool arg1) { }

        public static bool ModelData_DrawingDiametricDimension_StartsFromCenter(HandleRef arg0) => false;

        public static bool ModelData_DrawingDimension_AlignTextHorizontally(HandleRef arg0) => false;

        public static int ModelData_DrawingDimension_ArrowheadPlacement(HandleRef arg0) => 0;

        public static int ModelData_DrawingDimension_FirstArrowType(HandleRef arg0) => 0;

        public static double ModelData_DrawingDimension_MeasurementValue(HandleRef arg0) => 0;

        public static IntPtr ModelData_DrawingDimension_SWIGUpcast(IntPtr arg0) => arg0;

        public static int ModelData_DrawingDimension_SecondArrowType(HandleRef arg0) => 0;

        public static void ModelData_DrawingDimension_SetAlignTextHorizontally(HandleRef arg0, bool arg1) { }

        public static void ModelData_DrawingDimension_SetArrowheadPlacement(HandleRef arg0, int arg1) { }

        public static void ModelData_DrawingDimension_SetFirstArrowType(HandleRef arg0, int arg1) { }

        public static void ModelData_DrawingDimension_SetMeasurementValue(HandleRef arg0, double arg1) { }

        public static void ModelData_DrawingDimension_SetSecondArrowType(HandleRef arg0, int arg1) { }

        public static void ModelData_DrawingDimension_SetText(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_DrawingDimension_Text(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_DrawingElementVisitor_director_connect(HandleRef arg0, Delegate arg1, Delegate arg2, Delegate arg3, Delegate arg4, Delegate arg5, Delegate arg6, Delegate arg7, Delegate arg8, Delegate arg9) { }

        public static void ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_3(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_4(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_5(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_6(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_7(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_8(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_Apply__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_Apply__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_Apply__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_Apply__SWIG_3(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_Apply__SWIG_4(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_Apply__SWIG_5(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_Apply__SWIG_6(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_Apply__SWIG_7(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingElementVoidVisitor_Apply__SWIG_8(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_DrawingElementVoidVisitor_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_DrawingElementVoidVisitor_director_connect(HandleRef arg0, Delegate arg1, Delegate arg2, Delegate arg3, Delegate arg4, Delegate arg5, Delegate arg6, Delegate arg7, Delegate arg8, Delegate arg9) { }

        public static void ModelData_DrawingElement_Accept(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_DrawingElement_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_DrawingGeometry_SWIGUpcast(IntPtr arg0) => arg0;

        public static bool ModelData_DrawingHatch_AddContour__SWIG_0(HandleRef arg0, HandleRef arg1, int arg2) => false;

        public static bool ModelData_DrawingHatch_AddContour__SWIG_1(HandleRef arg0, HandleRef arg1) => false;

        public static void ModelData_DrawingHatch_AddDefinitionLine(HandleRef arg0, HandleRef arg1) { }

        public static double ModelData_DrawingHatch_Angle(HandleRef arg0) => 0;

        public static IntPtr ModelData_DrawingHatch_Contour(HandleRef arg0, uint arg1) => IntPtr.Zero;

        public static IntPtr ModelData_DrawingHatch_DefinitionLine(HandleRef arg0, uint arg1) => IntPtr.Zero;

        public static int ModelData_DrawingHatch_GetTypeId() => 0;

        public static uint ModelData_DrawingHatch_NumberOfContours(HandleRef arg0) => 0;

        public static uint ModelData_DrawingHatch_NumberOfDefenitionLines(HandleRef arg0) => 0;

        public static int ModelData_DrawingHatch_Pattern(HandleRef arg0) => 0;

        public static IntPtr ModelData_DrawingHatch_SWIGUpcast(IntPtr arg0) => arg0;

        public static double ModelData_DrawingHatch_Scale(HandleRef arg0) => 0;

        public static void ModelData_DrawingHatch_SetAngle(HandleRef arg0, double arg1) { }

        public static void ModelData_DrawingHatch_SetPattern(HandleRef arg0, int arg1) { }

        public static void ModelData_DrawingHatch_SetScale(HandleRef arg0, double arg1) { }

        public static void ModelData_DrawingHatch_SetStyle(HandleRef arg0, int arg1) { }

        public static int ModelData_DrawingHatch_Style(HandleRef arg0) => 0;

        public static int ModelData_DrawingHatch_TypeOfContour(HandleRef arg0, uint arg1) => 0;

        public static void ModelData_DrawingLayer_Accept(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingLayer_Add(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_DrawingLayer_Appearance(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_DrawingLayer_Contains(HandleRef arg0, HandleRef arg1) => false;

        public static int ModelData_DrawingLayer_GetTypeId() => 0;

        public static bool ModelData_DrawingLayer_IsVisible(HandleRef arg0) => false;

        public static bool ModelData_DrawingLayer_Remove(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_DrawingLayer_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_DrawingLayer_SetAppearance(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingLayer_SetIsVisible(HandleRef arg0, bool arg1) { }

        public static IntPtr ModelData_DrawingLinearDimension_DimensionLinePoint(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_DrawingLinearDimension_FirstReferencePoint(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_DrawingLinearDimension_GetTypeId() => 0;

        public static int ModelData_DrawingLinearDimension_Rotation(HandleRef arg0) => 0;

        public static IntPtr ModelData_DrawingLinearDimension_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_DrawingLinearDimension_SecondReferencePoint(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_DrawingLinearDimension_SetDimensionLinePoint(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingLinearDimension_SetFirstReferencePoint(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingLinearDimension_SetRotation(HandleRef arg0, int arg1) { }

        public static void ModelData_DrawingLinearDimension_SetSecondReferencePoint(HandleRef arg0, HandleRef arg1) { }

        public static bool ModelData_DrawingPiecewiseContour_AddCurve__SWIG_0(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_DrawingPiecewiseContour_AddCurve__SWIG_1(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_DrawingPiecewiseContour_Curve(HandleRef arg0, uint arg1) => IntPtr.Zero;

        public static int ModelData_DrawingPiecewiseContour_GetTypeId() => 0;

        public static bool ModelData_DrawingPiecewiseContour_IsClosed(HandleRef arg0) => false;

        public static uint ModelData_DrawingPiecewiseContour_NumberOfCurves(HandleRef arg0) => 0;

        public static IntPtr ModelData_DrawingPiecewiseContour_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_DrawingPointSet_AddPoint(HandleRef arg0, HandleRef arg1) { }

        public static int ModelData_DrawingPointSet_GetTypeId() => 0;

        public static uint ModelData_DrawingPointSet_NumberOfPoints(HandleRef arg0) => 0;

        public static IntPtr ModelData_DrawingPointSet_Point(HandleRef arg0, uint arg1) => IntPtr.Zero;

        public static IntPtr ModelData_DrawingPointSet_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_DrawingRadialDimension_CenterPoint(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_DrawingRadialDimension_ChordPoint(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_DrawingRadialDimension_DimensionEndPoint(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_DrawingRadialDimension_GetTypeId() => 0;

        public static IntPtr ModelData_DrawingRadialDimension_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_DrawingRadialDimension_SetCenterPoint(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingRadialDimension_SetChordPoint(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingRadialDimension_SetDimensionEndPoint(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingRadialDimension_SetStartsFromCenter(HandleRef arg0, bool arg1) { }

        public static bool ModelData_DrawingRadialDimension_StartsFromCenter(HandleRef arg0) => false;

        public static void ModelData_DrawingSheet_AddView(HandleRef arg0, HandleRef arg1) { }

        public static int ModelData_DrawingSheet_GetTypeId() => 0;

        public static double ModelData_DrawingSheet_Height(HandleRef arg0) => 0;

        public static uint ModelData_DrawingSheet_NumberOfViews(HandleRef arg0) => 0;

        public static int ModelData_DrawingSheet_Orientation(HandleRef arg0) => 0;

        public static int ModelData_DrawingSheet_PaperSize(HandleRef arg0) => 0;

        public static IntPtr ModelData_DrawingSheet_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_DrawingSheet_SetCustomSheetSize(HandleRef arg0, double arg1, double arg2) { }

        public static void ModelData_DrawingSheet_SetStandardSheetSize(HandleRef arg0, int arg1, int arg2) { }

        public static bool ModelData_DrawingSheet_ViewIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr ModelData_DrawingSheet_ViewIterator_Next(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_DrawingSheet_Width(HandleRef arg0) => 0;

        public static float ModelData_DrawingText_FontSize(HandleRef arg0) => 0;

        public static int ModelData_DrawingText_GetTypeId() => 0;

        public static IntPtr ModelData_DrawingText_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_DrawingText_SetFontSize(HandleRef arg0, float arg1) { }

        public static void ModelData_DrawingText_SetText(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingText_SetTextOrigin(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingText_SetTextProperties(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_DrawingText_Text(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_DrawingText_TextOrigin(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_DrawingText_TextProperties(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_DrawingView_Accept(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingView_Add(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_DrawingView_ElementAppearance(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static bool ModelData_DrawingView_ElementIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr ModelData_DrawingView_ElementIterator_Next(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_DrawingView_GetTypeId() => 0;

        public static uint ModelData_DrawingView_NumberOfElements(HandleRef arg0) => 0;

        public static IntPtr ModelData_DrawingView_Position(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_DrawingView_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_DrawingView_Scale(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_DrawingView_SetElementAppearance(HandleRef arg0, HandleRef arg1, HandleRef arg2) { }

        public static void ModelData_DrawingView_SetPosition(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_DrawingView_SetScale(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Drawing_AddLayer(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Drawing_AddSheet(HandleRef arg0, HandleRef arg1) { }

        public static int ModelData_Drawing_GetTypeId() => 0;

        public static bool ModelData_Drawing_LayerIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr ModelData_Drawing_LayerIterator_Next(HandleRef arg0) => IntPtr.Zero;

        public static uint ModelData_Drawing_NumberOfLayers(HandleRef arg0) => 0;

        public static uint ModelData_Drawing_NumberOfSheets(HandleRef arg0) => 0;

        public static IntPtr ModelData_Drawing_SWIGUpcast(IntPtr arg0) => arg0;

        public static bool ModelData_Drawing_SheetIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr ModelData_Drawing_SheetIterator_Next(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Edge_Cast__SWIG_0(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Edge_Curve(HandleRef arg0, ref double arg1, ref double arg2) => IntPtr.Zero;

        public static IntPtr ModelData_Edge_EndVertex(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_Edge_IsDegenerated(HandleRef arg0) => false;

        public static bool ModelData_Edge_IsSeam(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_Edge_PCurve(HandleRef arg0, HandleRef arg1, ref double arg2, ref double arg3) => IntPtr.Zero;

        public static IntPtr ModelData_Edge_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_Edge_SetCurve__SWIG_0(HandleRef arg0, HandleRef arg1, double arg2, double arg3) { }

        public static bool ModelData_Edge_SetCurve__SWIG_1(HandleRef arg0, HandleRef arg1) => false;

        public static void ModelData_Edge_SetPCurve__SWIG_0(HandleRef arg0, HandleRef arg1, HandleRef arg2, double arg3, double arg4) { }

        public static bool ModelData_Edge_SetPCurve__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2) => false;

        public static void ModelData_Edge_SetPCurve__SWIG_2(HandleRef arg0, HandleRef arg1, HandleRef arg2, HandleRef arg3, double arg4, double arg5) { }

        public static bool ModelData_Edge_SetPCurve__SWIG_3(HandleRef arg0, HandleRef arg1, HandleRef arg2, HandleRef arg3) => false;

        public static void ModelData_Edge_SetTolerance(HandleRef arg0, double arg1) { }

        public static IntPtr ModelData_Edge_StartVertex(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_Edge_Tolerance(HandleRef arg0) => 0;

        public static IntPtr ModelData_Ellipse2d_Cast(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_Ellipse2d_MajorRadius(HandleRef arg0) => 0;

        public static double ModelData_Ellipse2d_MinorRadius(HandleRef arg0) => 0;

        public static IntPtr ModelData_Ellipse2d_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_Ellipse_Cast(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_Ellipse_MajorRadius(HandleRef arg0) => 0;

        public static double ModelData_Ellipse_MinorRadius(HandleRef arg0) => 0;

        public static IntPtr ModelData_Ellipse_SWIGUpcast(IntPtr arg0) => arg0;

        public static bool ModelData_Face_Append(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_Face_Cast__SWIG_0(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Face_OuterWire(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Face_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_Face_Surface(HandleRef arg0) => IntPtr.Zero;

        public static uint ModelData_FileTextureHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static IntPtr ModelData_FileTexture_Cast(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_FileTexture_FilePath(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_FileTexture_GetTypeId() => 0;

        public static IntPtr ModelData_FileTexture_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_FileTexture_SetFilePath(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Hyperbola2d_Cast(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_Hyperbola2d_MajorRadius(HandleRef arg0) => 0;

        public static double ModelData_Hyperbola2d_MinorRadius(HandleRef arg0) => 0;

        public static IntPtr ModelData_Hyperbola2d_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_Hyperbola_Cast(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_Hyperbola_MajorRadius(HandleRef arg0) => 0;

        public static double ModelData_Hyperbola_MinorRadius(HandleRef arg0) => 0;

        public static IntPtr ModelData_Hyperbola_SWIGUpcast(IntPtr arg0) => arg0;

        public static int ModelData_IndexArray_Access(HandleRef arg0, uint arg1) => 0;

        public static int ModelData_IndexArray_Element(HandleRef arg0, uint arg1) => 0;

        public static uint ModelData_IndexArray_Size(HandleRef arg0) => 0;

        public static void ModelData_IndexedTriangleSet_AddColors__SWIG_0(HandleRef arg0, HandleRef arg1, HandleRef arg2) { }

        public static void ModelData_IndexedTriangleSet_AddColors__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2, HandleRef arg3) { }

        public static void ModelData_IndexedTriangleSet_AddCoordinates__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_IndexedTriangleSet_AddCoordinates__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2) { }

        public static void ModelData_IndexedTriangleSet_AddCoordinates__SWIG_2(HandleRef arg0, HandleRef arg1, HandleRef arg2, HandleRef arg3) { }

        public static void ModelData_IndexedTriangleSet_AddNormals__SWIG_0(HandleRef arg0, HandleRef arg1, HandleRef arg2) { }

        public static void ModelData_IndexedTriangleSet_AddNormals__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2, HandleRef arg3) { }

        public static void ModelData_IndexedTriangleSet_AddUVCoordinates__SWIG_0(HandleRef arg0, HandleRef arg1, HandleRef arg2) { }

        public static void ModelData_IndexedTriangleSet_AddUVCoordinates__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2, HandleRef arg3) { }

        public static IntPtr ModelData_IndexedTriangleSet_Cast(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_IndexedTriangleSet_ColorIndex(HandleRef arg0, int arg1, int arg2) => 0;

        public static int ModelData_IndexedTriangleSet_CoordinateIndex(HandleRef arg0, int arg1, int arg2) => 0;

        public static IntPtr ModelData_IndexedTriangleSet_Coordinate__SWIG_0_0(HandleRef arg0, int arg1) => IntPtr.Zero;

        public static IntPtr ModelData_IndexedTriangleSet_Coordinate__SWIG_1(HandleRef arg0, int arg1, int arg2) => IntPtr.Zero;

        public static IntPtr ModelData_IndexedTriangleSet_FaceNormal(HandleRef arg0, int arg1) => IntPtr.Zero;

        public static int ModelData_IndexedTriangleSet_GetTypeId() => 0;

        public static bool ModelData_IndexedTriangleSet_HasNormals(HandleRef arg0) => false;

        public static bool ModelData_IndexedTriangleSet_HasUVCoordinates(HandleRef arg0) => false;

        public static void ModelData_IndexedTriangleSet_Merge(HandleRef arg0) { }

        public static IntPtr ModelData_IndexedTriangleSet_Normal(HandleRef arg0, int arg1) => IntPtr.Zero;

        public static int ModelData_IndexedTriangleSet_NormalIndex(HandleRef arg0, int arg1, int arg2) => 0;

        public static int ModelData_IndexedTriangleSet_NumberOfFaces(HandleRef arg0) => 0;

        public static int ModelData_IndexedTriangleSet_NumberOfNormals(HandleRef arg0) => 0;

        public static int ModelData_IndexedTriangleSet_NumberOfUVCoordinates(HandleRef arg0) => 0;

        public static IntPtr ModelData_IndexedTriangleSet_SWIGUpcast(IntPtr arg0) => arg0;

        public static int ModelData_IndexedTriangleSet_UVCoordinateIndex(HandleRef arg0, int arg1, int arg2) => 0;

        public static IntPtr ModelData_IndexedTriangleSet_UVCoordinate__SWIG_0(HandleRef arg0, int arg1, int arg2) => IntPtr.Zero;

        public static IntPtr ModelData_IndexedTriangleSet_UVCoordinate__SWIG_1(HandleRef arg0, int arg1) => IntPtr.Zero;

        public static IntPtr ModelData_IndexedTriangleSet_VertexColor(HandleRef arg0, int arg1, int arg2) => IntPtr.Zero;

        public static IntPtr ModelData_IndexedTriangleSet_VertexNormal(HandleRef arg0, int arg1, int arg2) => IntPtr.Zero;

        public static IntPtr ModelData_Instance_Cast(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_Instance_GetTypeId() => 0;

        public static bool ModelData_Instance_HasTransformation(HandleRef arg0) => false;

        public static IntPtr ModelData_Instance_ReferenceBaseConfiguration(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Instance_ReferenceConfigurationName(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Instance_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_Instance_SetReference(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Instance_SetReferenceConfigurationName(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Instance_SetTransformation(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Instance_Transformation(HandleRef arg0) => IntPtr.Zero;

        public static uint ModelData_MaterialHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static uint ModelData_MaterialObjectHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static int ModelData_MaterialObject_GetTypeId() => 0;

        public static bool ModelData_MaterialObject_IsEqual(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_MaterialObject_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_MaterialObject_SetValue(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_MaterialObject_Value__SWIG_0(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Material_AmbientColor(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Material_DiffuseColor(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Material_EmissionColor(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_Material_IsEqual(HandleRef arg0, HandleRef arg1) => false;

        public static void ModelData_Material_SetAmbientColor(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Material_SetDiffuseColor(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Material_SetEmissionColor(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Material_SetShininess(HandleRef arg0, float arg1) { }

        public static void ModelData_Material_SetSpecularColor(HandleRef arg0, HandleRef arg1) { }

        public static float ModelData_Material_Shininess(HandleRef arg0) => 0;

        public static IntPtr ModelData_Material_SpecularColor(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_MeshPatch_Indices(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_MeshPatch_IsNull(HandleRef arg0) => false;

        public static IntPtr ModelData_MeshPatch_PVS(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_ModelReader_ProgressStatus(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_ModelReader_Read__SWIG_0(HandleRef arg0, HandleRef arg1, HandleRef arg2) => false;

        public static bool ModelData_ModelReader_Read__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2) => false;

        public static void ModelData_ModelReader_SetProgressStatus(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_ModelReader_SetReaderParameters(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_ModelWriter_ProgressStatus(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_ModelWriter_SetProgressStatus(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_ModelWriter_SetWriterParameters(HandleRef arg0, HandleRef arg1) { }

        public static bool ModelData_ModelWriter_Write__SWIG_0(HandleRef arg0, HandleRef arg1, HandleRef arg2) => false;

        public static bool ModelData_ModelWriter_Write__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2) => false;

        public static void ModelData_Model_Accept(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_AddLayer(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_AddProperties(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Model_AddRoot(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static void ModelData_Model_AssignUuids(HandleRef arg0) { }

        public static void ModelData_Model_Clear(HandleRef arg0) { }

        public static void ModelData_Model_CombinedElementVisitor_Apply(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_CombinedElementVisitor_ApplySwigExplicitCombinedElementVisitor(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Model_CombinedElementVisitor_SWIGUpcast(IntPtr arg0) => arg0;

        public static bool ModelData_Model_CombinedElementVisitor_VisitEnterSwigExplicitCombinedElementVisitor__SWIG_0(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Model_CombinedElementVisitor_VisitEnterSwigExplicitCombinedElementVisitor__SWIG_1(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Model_CombinedElementVisitor_VisitEnter__SWIG_0(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Model_CombinedElementVisitor_VisitEnter__SWIG_1(HandleRef arg0, HandleRef arg1) => false;

        public static void ModelData_Model_CombinedElementVisitor_VisitLeaveSwigExplicitCombinedElementVisitor__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_CombinedElementVisitor_VisitLeaveSwigExplicitCombinedElementVisitor__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_CombinedElementVisitor_VisitLeaveSwigExplicitCombinedElementVisitor__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_CombinedElementVisitor_VisitLeave__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_CombinedElementVisitor_VisitLeave__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_CombinedElementVisitor_VisitLeave__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_CombinedElementVisitor_director_connect(HandleRef arg0, Delegate arg1, Delegate arg2, Delegate arg3, Delegate arg4, Delegate arg5, Delegate arg6, Delegate arg7) { }

        public static IntPtr ModelData_Model_Drawing(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_Model_ElementIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr ModelData_Model_ElementIterator_Next__SWIG_0(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Model_ElementVisitor_director_connect(HandleRef arg0, Delegate arg1, Delegate arg2, Delegate arg3, Delegate arg4, Delegate arg5) { }

        public static bool ModelData_Model_IsEmpty(HandleRef arg0) => false;

        public static bool ModelData_Model_LayerIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr ModelData_Model_LayerIterator_Next__SWIG_0(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Model_LayerVisitor_director_connect(HandleRef arg0, Delegate arg1) { }

        public static void ModelData_Model_Merge__SWIG_0(HandleRef arg0, HandleRef arg1, HandleRef arg2) { }

        public static void ModelData_Model_Merge__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Model_Name(HandleRef arg0) => IntPtr.Zero;

        public static uint ModelData_Model_NumberOfRoots(HandleRef arg0) => 0;

        public static bool ModelData_Model_Open__SWIG_0(HandleRef arg0, HandleRef arg1, bool arg2, HandleRef arg3) => false;

        public static bool ModelData_Model_Open__SWIG_1(HandleRef arg0, HandleRef arg1, bool arg2) => false;

        public static bool ModelData_Model_Open__SWIG_2(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_Model_Properties(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_Model_RemoveRoot(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Model_Save__SWIG_0(HandleRef arg0, HandleRef arg1, HandleRef arg2) => false;

        public static bool ModelData_Model_Save__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2, HandleRef arg3) => false;

        public static bool ModelData_Model_Save__SWIG_2(HandleRef arg0, HandleRef arg1, HandleRef arg2) => false;

        public static void ModelData_Model_SetDrawing(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_SetName(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_VoidElementVisitor_Apply(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_VoidElementVisitor_ApplySwigExplicitVoidElementVisitor(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Model_VoidElementVisitor_SWIGUpcast(IntPtr arg0) => arg0;

        public static bool ModelData_Model_VoidElementVisitor_VisitEnterSwigExplicitVoidElementVisitor__SWIG_0(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Model_VoidElementVisitor_VisitEnterSwigExplicitVoidElementVisitor__SWIG_1(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Model_VoidElementVisitor_VisitEnter__SWIG_0(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Model_VoidElementVisitor_VisitEnter__SWIG_1(HandleRef arg0, HandleRef arg1) => false;

        public static void ModelData_Model_VoidElementVisitor_VisitLeaveSwigExplicitVoidElementVisitor__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_VoidElementVisitor_VisitLeaveSwigExplicitVoidElementVisitor__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_VoidElementVisitor_VisitLeave__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_VoidElementVisitor_VisitLeave__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Model_VoidElementVisitor_director_connect(HandleRef arg0, Delegate arg1, Delegate arg2, Delegate arg3, Delegate arg4, Delegate arg5) { }

        public static IntPtr ModelData_OffsetCurve2d_BasisCurve(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_OffsetCurve2d_Cast(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_OffsetCurve2d_Offset(HandleRef arg0) => 0;

        public static IntPtr ModelData_OffsetCurve2d_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_OffsetCurve_BasisCurve(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_OffsetCurve_Cast(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_OffsetCurve_Direction(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_OffsetCurve_Offset(HandleRef arg0) => 0;

        public static IntPtr ModelData_OffsetCurve_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_OffsetSurface_BasisSurface(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_OffsetSurface_Cast(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_OffsetSurface_Offset(HandleRef arg0) => 0;

        public static IntPtr ModelData_OffsetSurface_SWIGUpcast(IntPtr arg0) => arg0;

        public static bool ModelData_OrderedWireIterator_HasNext(HandleRef arg0) => false;

        public static bool ModelData_OrderedWireIterator_IsValid(HandleRef arg0) => false;

        public static IntPtr ModelData_OrderedWireIterator_Next(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_OrientedShapeEqual_Apply(HandleRef arg0, HandleRef arg1, HandleRef arg2) => false;

        public static uint ModelData_OrientedShapeHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static IntPtr ModelData_Parabola2d_Cast(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_Parabola2d_Focal(HandleRef arg0) => 0;

        public static IntPtr ModelData_Parabola2d_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_Parabola_Cast(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_Parabola_Focal(HandleRef arg0) => 0;

        public static IntPtr ModelData_Parabola_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_Point2d_Origin() => IntPtr.Zero;

        public static IntPtr ModelData_Point2d_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_Point2d_Transform(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Point2d_Transformed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static double ModelData_Point2dd_Access__SWIG_0(HandleRef arg0, uint arg1) => 0;

        public static bool ModelData_Point2dd_IsEqual(HandleRef arg0, HandleRef arg1, double arg2) => false;

        public static void ModelData_Point2dd_SetCoord(HandleRef arg0, double arg1, double arg2) { }

        public static void ModelData_Point2dd_SetX(HandleRef arg0, double arg1) { }

        public static void ModelData_Point2dd_SetY(HandleRef arg0, double arg1) { }

        public static double ModelData_Point2dd_X__SWIG_0(HandleRef arg0) => 0;

        public static double ModelData_Point2dd_Y__SWIG_0(HandleRef arg0) => 0;

        public static float ModelData_Point2df_Access__SWIG_0(HandleRef arg0, uint arg1) => 0;

        public static bool ModelData_Point2df_IsEqual(HandleRef arg0, HandleRef arg1, float arg2) => false;

        public static void ModelData_Point2df_SetCoord(HandleRef arg0, float arg1, float arg2) { }

        public static void ModelData_Point2df_SetX(HandleRef arg0, float arg1) { }

        public static void ModelData_Point2df_SetY(HandleRef arg0, float arg1) { }

        public static float ModelData_Point2df_X__SWIG_0(HandleRef arg0) => 0;

        public static float ModelData_Point2df_Y__SWIG_0(HandleRef arg0) => 0;

        public static IntPtr ModelData_Point_Origin() => IntPtr.Zero;

        public static IntPtr ModelData_Point_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_Point_Transform(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Point_Transformed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static double ModelData_Pointd_Access__SWIG_0(HandleRef arg0, uint arg1) => 0;

        public static double ModelData_Pointd_Distance(HandleRef arg0, HandleRef arg1) => 0;

        public static bool ModelData_Pointd_IsEqual(HandleRef arg0, HandleRef arg1, double arg2) => false;

        public static void ModelData_Pointd_Mirror__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Pointd_Mirror__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Pointd_Mirror__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Pointd_Rotate(HandleRef arg0, HandleRef arg1, double arg2) { }

        public static IntPtr ModelData_Pointd_Rotated(HandleRef arg0, HandleRef arg1, double arg2) => IntPtr.Zero;

        public static void ModelData_Pointd_Scale(HandleRef arg0, HandleRef arg1, double arg2) { }

        public static IntPtr ModelData_Pointd_Scaled(HandleRef arg0, HandleRef arg1, double arg2) => IntPtr.Zero;

        public static void ModelData_Pointd_SetCoord(HandleRef arg0, double arg1, double arg2, double arg3) { }

        public static void ModelData_Pointd_SetX(HandleRef arg0, double arg1) { }

        public static void ModelData_Pointd_SetY(HandleRef arg0, double arg1) { }

        public static void ModelData_Pointd_SetZ(HandleRef arg0, double arg1) { }

        public static double ModelData_Pointd_SquareDistance(HandleRef arg0, HandleRef arg1) => 0;

        public static void ModelData_Pointd_Transform(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Pointd_Transformed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static void ModelData_Pointd_Translate(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Pointd_Translated(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static double ModelData_Pointd_X__SWIG_0(HandleRef arg0) => 0;

        public static double ModelData_Pointd_Y__SWIG_0(HandleRef arg0) => 0;

        public static double ModelData_Pointd_Z__SWIG_0(HandleRef arg0) => 0;

        public static IntPtr ModelData_PolyShape_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_PolyVertexSet_Appearance(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_PolyVertexSet_Cast(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_PolyVertexSet_Color(HandleRef arg0, int arg1) => IntPtr.Zero;

        public static IntPtr ModelData_PolyVertexSet_Coordinate(HandleRef arg0, int arg1) => IntPtr.Zero;

        public static bool ModelData_PolyVertexSet_HasColors(HandleRef arg0) => false;

        public static bool ModelData_PolyVertexSet_IsEmpty(HandleRef arg0) => false;

        public static int ModelData_PolyVertexSet_NumberOfColors(HandleRef arg0) => 0;

        public static int ModelData_PolyVertexSet_NumberOfVertices(HandleRef arg0) => 0;

        public static IntPtr ModelData_PolyVertexSet_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_PolyVertexSet_SetAppearance(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_SceneGraphElementUniqueVisitor_Apply(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_SceneGraphElementUniqueVisitor_ApplySwigExplicitModelData_SceneGraphElementUniqueVisitor(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_SceneGraphElementUniqueVisitor_SWIGUpcast(IntPtr arg0) => arg0;

        public static bool ModelData_SceneGraphElementUniqueVisitor_VisitEnterSwigExplicitModelData_SceneGraphElementUniqueVisitor__SWIG_0(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_SceneGraphElementUniqueVisitor_VisitEnterSwigExplicitModelData_SceneGraphElementUniqueVisitor__SWIG_1(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_SceneGraphElementUniqueVisitor_VisitEnter__SWIG_0(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_SceneGraphElementUniqueVisitor_VisitEnter__SWIG_1(HandleRef arg0, HandleRef arg1) => false;

        public static void ModelData_SceneGraphElementUniqueVisitor_VisitLeaveSwigExplicitModelData_SceneGraphElementUniqueVisitor__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_SceneGraphElementUniqueVisitor_VisitLeaveSwigExplicitModelData_SceneGraphElementUniqueVisitor__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_SceneGraphElementUniqueVisitor_VisitLeave__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_SceneGraphElementUniqueVisitor_VisitLeave__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_SceneGraphElementUniqueVisitor_director_connect(HandleRef arg0, Delegate arg1, Delegate arg2, Delegate arg3, Delegate arg4, Delegate arg5) { }

        public static void ModelData_SceneGraphElement_AddConfigurations(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_SceneGraphElement_AddPMI(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_SceneGraphElement_AddProperties(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_SceneGraphElement_AddToLayer(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_SceneGraphElement_Appearance(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_SceneGraphElement_Configurations(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_SceneGraphElement_LayerIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr ModelData_SceneGraphElement_LayerIterator_Next(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_SceneGraphElement_PMI(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_SceneGraphElement_Properties(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_SceneGraphElement_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_SceneGraphElement_SetAppearance(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_ShapeList_Access__SWIG_0(HandleRef arg0, uint arg1) => IntPtr.Zero;

        public static void ModelData_ShapeList_Append(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_ShapeList_Element__SWIG_0(HandleRef arg0, uint arg1) => IntPtr.Zero;

        public static IntPtr ModelData_ShapeList_First(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_ShapeList_IsEmpty(HandleRef arg0) => false;

        public static void ModelData_ShapeList_SetElement(HandleRef arg0, uint arg1, HandleRef arg2) { }

        public static uint ModelData_ShapeList_Size(HandleRef arg0) => 0;

        public static bool ModelData_Shape_IsEqual(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Shape_IsNull(HandleRef arg0) => false;

        public static bool ModelData_Shape_IsSame(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Shape_Iterator_HasNext(HandleRef arg0) => false;

        public static IntPtr ModelData_Shape_Iterator_Next(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_Shape_Nullify(HandleRef arg0) { }

        public static int ModelData_Shape_Orientation(HandleRef arg0) => 0;

        public static IntPtr ModelData_Shape_Oriented(HandleRef arg0, int arg1) => IntPtr.Zero;

        public static IntPtr ModelData_Shape_Reversed(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_Shape_Type(HandleRef arg0) => 0;

        public static bool ModelData_Shell_Append(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_Shell_Cast__SWIG_0(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Shell_SWIGUpcast(IntPtr arg0) => arg0;

        public static bool ModelData_Solid_Append(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_Solid_Cast__SWIG_0(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Solid_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_SphericalSurface_Cast(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_SphericalSurface_Radius(HandleRef arg0) => 0;

        public static IntPtr ModelData_SphericalSurface_SWIGUpcast(IntPtr arg0) => arg0;

        public static uint ModelData_SurfaceHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static IntPtr ModelData_SurfaceOfLinearExtrusion_Cast(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_SurfaceOfLinearExtrusion_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_SurfaceOfRevolution_Cast(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_SurfaceOfRevolution_Location(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_SurfaceOfRevolution_SWIGUpcast(IntPtr arg0) => arg0;

        public static int ModelData_Surface_Continuity(HandleRef arg0) => 0;

        public static void ModelData_Surface_Curvature__SWIG_0(HandleRef arg0, double arg1, double arg2, HandleRef arg3, HandleRef arg4) { }

        public static void ModelData_Surface_Curvature__SWIG_1(HandleRef arg0, double arg1, double arg2, HandleRef arg3, HandleRef arg4, ref double arg5, ref double arg6) { }

        public static void ModelData_Surface_D0(HandleRef arg0, double arg1, double arg2, HandleRef arg3) { }

        public static void ModelData_Surface_D1(HandleRef arg0, double arg1, double arg2, HandleRef arg3, HandleRef arg4, HandleRef arg5) { }

        public static void ModelData_Surface_D2(HandleRef arg0, double arg1, double arg2, HandleRef arg3, HandleRef arg4, HandleRef arg5, HandleRef arg6, HandleRef arg7, HandleRef arg8) { }

        public static bool ModelData_Surface_DN__SWIG_0(HandleRef arg0, double arg1, double arg2, uint arg3, HandleRef arg4, HandleRef arg5) => false;

        public static bool ModelData_Surface_DN__SWIG_1(HandleRef arg0, double arg1, double arg2, uint arg3, HandleRef arg4, HandleRef arg5) => false;

        public static void ModelData_Surface_Domain(HandleRef arg0, ref double arg1, ref double arg2, ref double arg3, ref double arg4) { }

        public static bool ModelData_Surface_IsEqual(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Surface_IsNull(HandleRef arg0) => false;

        public static bool ModelData_Surface_IsUPeriodic(HandleRef arg0) => false;

        public static bool ModelData_Surface_IsVPeriodic(HandleRef arg0) => false;

        public static void ModelData_Surface_Mirror__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Surface_Mirror__SWIG_1(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Surface_Mirror__SWIG_2(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Surface_Mirrored__SWIG_0(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static IntPtr ModelData_Surface_Mirrored__SWIG_1(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static IntPtr ModelData_Surface_Mirrored__SWIG_2(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static void ModelData_Surface_Normal(HandleRef arg0, double arg1, double arg2, HandleRef arg3) { }

        public static void ModelData_Surface_Nullify(HandleRef arg0) { }

        public static void ModelData_Surface_Rotate(HandleRef arg0, HandleRef arg1, double arg2) { }

        public static IntPtr ModelData_Surface_Rotated(HandleRef arg0, HandleRef arg1, double arg2) => IntPtr.Zero;

        public static void ModelData_Surface_Scale(HandleRef arg0, HandleRef arg1, double arg2) { }

        public static IntPtr ModelData_Surface_Scaled(HandleRef arg0, HandleRef arg1, double arg2) => IntPtr.Zero;

        public static void ModelData_Surface_Transform(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Surface_Transformed(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static void ModelData_Surface_Translate(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Surface_Translated(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static int ModelData_Surface_Type(HandleRef arg0) => 0;

        public static double ModelData_Surface_UMax(HandleRef arg0) => 0;

        public static double ModelData_Surface_UMin(HandleRef arg0) => 0;

        public static double ModelData_Surface_VMax(HandleRef arg0) => 0;

        public static double ModelData_Surface_VMin(HandleRef arg0) => 0;

        public static IntPtr ModelData_Surface_Value(HandleRef arg0, double arg1, double arg2) => IntPtr.Zero;

        public static IntPtr ModelData_SweptSurface_BasisCurve(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_SweptSurface_Cast(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_SweptSurface_Direction(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_SweptSurface_SWIGUpcast(IntPtr arg0) => arg0;

        public static float ModelData_TextProperties_FontSize(HandleRef arg0) => 0;

        public static int ModelData_TextProperties_GetTypeId() => 0;

        public static int ModelData_TextProperties_Justification(HandleRef arg0) => 0;

        public static float ModelData_TextProperties_Rotation(HandleRef arg0) => 0;

        public static IntPtr ModelData_TextProperties_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_TextProperties_SetFontSize(HandleRef arg0, float arg1) { }

        public static void ModelData_TextProperties_SetJustification(HandleRef arg0, int arg1) { }

        public static void ModelData_TextProperties_SetRotation(HandleRef arg0, float arg1) { }

        public static int ModelData_TextureParameters_BlendMode(HandleRef arg0) => 0;

        public static bool ModelData_TextureParameters_GenerateMipmaps(HandleRef arg0) => false;

        public static int ModelData_TextureParameters_GetTypeId() => 0;

        public static int ModelData_TextureParameters_MagnificationFilter(HandleRef arg0) => 0;

        public static int ModelData_TextureParameters_MappingMode(HandleRef arg0) => 0;

        public static int ModelData_TextureParameters_MinificationFilter(HandleRef arg0) => 0;

        public static float ModelData_TextureParameters_Rotation(HandleRef arg0) => 0;

        public static IntPtr ModelData_TextureParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static double ModelData_TextureParameters_ScaleU(HandleRef arg0) => 0;

        public static double ModelData_TextureParameters_ScaleV(HandleRef arg0) => 0;

        public static void ModelData_TextureParameters_SetBlendMode(HandleRef arg0, int arg1) { }

        public static void ModelData_TextureParameters_SetGenerateMipmaps(HandleRef arg0, bool arg1) { }

        public static void ModelData_TextureParameters_SetMagnificationFilter(HandleRef arg0, int arg1) { }

        public static void ModelData_TextureParameters_SetMappingMode(HandleRef arg0, int arg1) { }

        public static void ModelData_TextureParameters_SetMinificationFilter(HandleRef arg0, int arg1) { }

        public static void ModelData_TextureParameters_SetRotation(HandleRef arg0, float arg1) { }

        public static void ModelData_TextureParameters_SetScale(HandleRef arg0, double arg1, double arg2) { }

        public static void ModelData_TextureParameters_SetTranslation(HandleRef arg0, double arg1, double arg2) { }

        public static void ModelData_TextureParameters_SetWrapMode(HandleRef arg0, int arg1, int arg2) { }

        public static double ModelData_TextureParameters_TranslationU(HandleRef arg0) => 0;

        public static double ModelData_TextureParameters_TranslationV(HandleRef arg0) => 0;

        public static int ModelData_TextureParameters_WrapModeU(HandleRef arg0) => 0;

        public static int ModelData_TextureParameters_WrapModeV(HandleRef arg0) => 0;

        public static uint ModelData_TextureSetHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static void ModelData_TextureSet_Accept(HandleRef arg0, HandleRef arg1) { }

        public static bool ModelData_TextureSet_Add(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_TextureSet_Contains(HandleRef arg0, HandleRef arg1) => false;

        public static int ModelData_TextureSet_GetTypeId() => 0;

        public static bool ModelData_TextureSet_IsEmpty(HandleRef arg0) => false;

        public static uint ModelData_TextureSet_NumberOfTextures(HandleRef arg0) => 0;

        public static bool ModelData_TextureSet_Remove(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_TextureSet_SWIGUpcast(IntPtr arg0) => arg0;

        public static bool ModelData_TextureSet_TextureIterator_HasNext(HandleRef arg0) => false;

        public static IntPtr ModelData_TextureSet_TextureIterator_Next__SWIG_0(HandleRef arg0) => IntPtr.Zero;

        public static void ModelData_TextureVisitor_director_connect(HandleRef arg0, Delegate arg1, Delegate arg2) { }

        public static void ModelData_Texture_Accept(HandleRef arg0, HandleRef arg1) { }

        public static bool ModelData_Texture_IsEqual(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr ModelData_Texture_Parameters(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Texture_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_Texture_SetParameters(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Texture_SetType(HandleRef arg0, int arg1) { }

        public static int ModelData_Texture_Type(HandleRef arg0) => 0;

        public static IntPtr ModelData_ToroidalSurface_Cast(HandleRef arg0) => IntPtr.Zero;

        public static double ModelData_ToroidalSurface_MajorRadius(HandleRef arg0) => 0;

        public static double ModelData_ToroidalSurface_MinorRadius(HandleRef arg0) => 0;

        public static IntPtr ModelData_ToroidalSurface_SWIGUpcast(IntPtr arg0) => arg0;

        public static double ModelData_Transformation_Data(HandleRef arg0, int arg1, int arg2) => 0;

        public static void ModelData_Transformation_Invert(HandleRef arg0) { }

        public static IntPtr ModelData_Transformation_Inverted(HandleRef arg0) => IntPtr.Zero;

        public static bool ModelData_Transformation_IsEqual(HandleRef arg0, HandleRef arg1) => false;

        public static bool ModelData_Transformation_IsIdentity(HandleRef arg0) => false;

        public static IntPtr ModelData_Transformation_Multiplied(HandleRef arg0, HandleRef arg1) => IntPtr.Zero;

        public static void ModelData_Transformation_Multiply(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Transformation_Rotation(HandleRef arg0, HandleRef arg1, ref double arg2) { }

        public static void ModelData_Transformation_RotationPart(HandleRef arg0, ref double arg1, ref double arg2, ref double arg3, ref double arg4, ref double arg5, ref double arg6, ref double arg7, ref double arg8, ref double arg9) { }

        public static double ModelData_Transformation_ScaleFactor(HandleRef arg0) => 0;

        public static void ModelData_Transformation_SetRotation(HandleRef arg0, HandleRef arg1, double arg2) { }

        public static void ModelData_Transformation_SetRotationPart(HandleRef arg0, double arg1, double arg2, double arg3, double arg4, double arg5, double arg6, double arg7, double arg8, double arg9) { }

        public static void ModelData_Transformation_SetScaleFactor(HandleRef arg0, double arg1) { }

        public static void ModelData_Transformation_SetTranslationPart__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Transformation_SetTranslationPart__SWIG_1(HandleRef arg0, double arg1, double arg2, double arg3) { }

        public static void ModelData_Transformation_SetTranslation__SWIG_0(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Transformation_SetTranslation__SWIG_1(HandleRef arg0, double arg1, double arg2, double arg3) { }

        public static void ModelData_Transformation_SetValues(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_Transformation_Transform(HandleRef arg0, ref double arg1, ref double arg2, ref double arg3) { }

        public static void ModelData_Transformation_TranslationPart__SWIG_0(HandleRef arg0, ref double arg1, ref double arg2, ref double arg3) { }

        public static IntPtr ModelData_Transformation_TranslationPart__SWIG_1(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_Transformation_Values(HandleRef arg0) => IntPtr.Zero;

        public static void delete_BaseError_EvaluationLimit(HandleRef arg0) { }

        public static void delete_BaseError_MissingFile(HandleRef arg0) { }

        public static void delete_BaseError_MissingModel(HandleRef arg0) { }

        public static void delete_BaseError_MissingModule(HandleRef arg0) { }

        public static void delete_BaseError_UnexpectedFormat(HandleRef arg0) { }

        public static void delete_BaseError_UnexpectedProcessExit(HandleRef arg0) { }

        public static void delete_BaseError_UnsupportedFileVariant(HandleRef arg0) { }

        public static void delete_BaseError_UnsupportedVersion(HandleRef arg0) { }

        public static void delete_Base_Exception(HandleRef arg0) { }

        public static void delete_Base_ExportError(HandleRef arg0) { }

        public static void delete_Base_ImportError(HandleRef arg0) { }

        public static void delete_Base_Logger(HandleRef arg0) { }

        public static void delete_Base_LoggerAppender_csharp(HandleRef arg0) { }

        public static void delete_Base_LoggerAppender_csharp_Sentry(HandleRef arg0) { }

        public static void delete_Base_PublicObject(HandleRef arg0) { }

        public static void delete_Base_PublicObjectHash(HandleRef arg0) { }

        public static void delete_Base_PublicObject_initialized(HandleRef arg0) { }

        public static void delete_Base_Reader(HandleRef arg0) { }

        public static void delete_Base_ReaderParameters(HandleRef arg0) { }

        public static void delete_Base_ReaderStatistics(HandleRef arg0) { }

        public static void delete_Base_ReaderStatistics_ErrorIterator(HandleRef arg0) { }

        public static void delete_Base_ReaderStatistics_MissingExternalReferencesIterator(HandleRef arg0) { }

        public static void delete_Base_Settings(HandleRef arg0) { }

        public static void delete_Base_UTF16String(HandleRef arg0) { }

        public static void delete_Base_UTF16StringHash(HandleRef arg0) { }

        public static void delete_Base_Uuid(HandleRef arg0) { }

        public static void delete_ModelCheck_EdgeToleranceProblem(HandleRef arg0) { }

        public static void delete_ModelCheck_EdgeToleranceProblem_SegmentIterator(HandleRef arg0) { }

        public static void delete_ModelCheck_IntersectionProblem(HandleRef arg0) { }

        public static void delete_ModelCheck_IntersectionProblem_PointIterator(HandleRef arg0) { }

        public static void delete_ModelCheck_ModelChecker(HandleRef arg0) { }

        public static void delete_ModelCheck_OverlapProblem(HandleRef arg0) { }

        public static void delete_ModelCheck_OverlapProblem_SegmentIterator(HandleRef arg0) { }

        public static void delete_ModelCheck_PCurveContinuityProblem(HandleRef arg0) { }

        public static void delete_ModelCheck_ProblemVisitor_csharp(HandleRef arg0) { }

        public static void delete_ModelCheck_ReportGenerator(HandleRef arg0) { }

        public static void delete_ModelCheck_SizeProblem(HandleRef arg0) { }

        public static void delete_ModelCheck_SurfaceContinuityProblem(HandleRef arg0) { }

        public static void delete_ModelCheck_ToleranceProblem(HandleRef arg0) { }

        public static void delete_ModelCheck_TopologyProblem(HandleRef arg0) { }

        public static void delete_ModelCheck_VertexToleranceProblem(HandleRef arg0) { }

        public static void delete_ModelCheck_XmlReportGenerator(HandleRef arg0) { }

        public static void delete_ModelCheck_XmlReportGenerator_BRepCheckerMode(HandleRef arg0) { }

        public static void delete_ModelData_Appearance(HandleRef arg0) { }

        public static void delete_ModelData_AppearanceHash(HandleRef arg0) { }

        public static void delete_ModelData_Assembly(HandleRef arg0) { }

        public static void delete_ModelData_Axis1Placement(HandleRef arg0) { }

        public static void delete_ModelData_Axis2Placement(HandleRef arg0) { }

        public static void delete_ModelData_Axis2Placement2d(HandleRef arg0) { }

        public static void delete_ModelData_Axis3Placement(HandleRef arg0) { }

        public static void delete_ModelData_BIMBaseObject(HandleRef arg0) { }

        public static void delete_ModelData_BIMConstructionElement(HandleRef arg0) { }

        public static void delete_ModelData_BIMElement(HandleRef arg0) { }

        public static void delete_ModelData_BIMGeometryElement(HandleRef arg0) { }

        public static void delete_ModelData_BIMWall(HandleRef arg0) { }

        public static void delete_ModelData_BIMWindow(HandleRef arg0) { }

        public static void delete_ModelData_BIMWriterParameters(HandleRef arg0) { }

        public static void delete_ModelData_BaseObject(HandleRef arg0) { }

        public static void delete_ModelData_BaseObjectHash(HandleRef arg0) { }

        public static void delete_ModelData_BaseObject_initialized(HandleRef arg0) { }

        public static void delete_ModelData_BezierCurve(HandleRef arg0) { }

        public static void delete_ModelData_BezierCurve2d(HandleRef arg0) { }

        public static void delete_ModelData_BezierSurface(HandleRef arg0) { }

        public static void delete_ModelData_Body(HandleRef arg0) { }

        public static void delete_ModelData_BodyList(HandleRef arg0) { }

        public static void delete_ModelData_Box(HandleRef arg0) { }

        public static void delete_ModelData_Curve(HandleRef arg0) { }

        public static void delete_ModelData_Curve2d(HandleRef arg0) { }

        public static void delete_ModelData_Curve2dHash(HandleRef arg0) { }

        public static void delete_ModelData_CurveHash(HandleRef arg0) { }

        public static void delete_ModelData_CylindricalSurface(HandleRef arg0) { }

        public static void delete_ModelData_Direction(HandleRef arg0) { }

        public static void delete_ModelData_Direction2d(HandleRef arg0) { }

        public static void delete_ModelData_Directiond(HandleRef arg0) { }

        public static void delete_ModelData_Directiond2d(HandleRef arg0) { }

        public static void delete_ModelData_Directionf(HandleRef arg0) { }

        public static void delete_ModelData_Directionf2d(HandleRef arg0) { }

        public static void delete_ModelData_Drawing(HandleRef arg0) { }

        public static void delete_ModelData_DrawingAngularDimension(HandleRef arg0) { }

        public static void delete_ModelData_DrawingCurveSet(HandleRef arg0) { }

        public static void delete_ModelData_DrawingDiametricDimension(HandleRef arg0) { }

        public static void delete_ModelData_DrawingDimension(HandleRef arg0) { }

        public static void delete_ModelData_DrawingElement(HandleRef arg0) { }

        public static void delete_ModelData_DrawingElementVisitor_csharp(HandleRef arg0) { }

        public static void delete_ModelData_DrawingElementVoidVisitor_csharp(HandleRef arg0) { }

        public static void delete_ModelData_DrawingGeometry(HandleRef arg0) { }

        public static void delete_ModelData_DrawingHatch(HandleRef arg0) { }

        public static void delete_ModelData_DrawingLayer(HandleRef arg0) { }

        public static void delete_ModelData_DrawingLinearDimension(HandleRef arg0) { }

        public static void delete_ModelData_DrawingPiecewiseContour(HandleRef arg0) { }

        public static void delete_ModelData_DrawingPointSet(HandleRef arg0) { }

        public static void delete_ModelData_DrawingRadialDimension(HandleRef arg0) { }

        public static void delete_ModelData_DrawingSheet(HandleRef arg0) { }

        public static void delete_ModelData_DrawingSheet_ViewIterator(HandleRef arg0) { }

        public static void delete_ModelData_DrawingText(HandleRef arg0) { }

        public static void delete_ModelData_DrawingView(HandleRef arg0) { }

        public static void delete_ModelData_DrawingView_ElementIterator(HandleRef arg0) { }

        public static void delete_ModelData_Drawing_LayerIterator(HandleRef arg0) { }

        public static void delete_ModelData_Drawing_SheetIterator(HandleRef arg0) { }

        public static void delete_ModelData_Edge(HandleRef arg0) { }

        public static void delete_ModelData_Ellipse(HandleRef arg0) { }

        public static void delete_ModelData_Ellipse2d(HandleRef arg0) { }

        public static void delete_ModelData_Face(HandleRef arg0) { }

        public static void delete_ModelData_FileTexture(HandleRef arg0) { }

        public static void delete_ModelData_FileTextureHash(HandleRef arg0) { }

        public static void delete_ModelData_Hyperbola(HandleRef arg0) { }

        public static void delete_ModelData_Hyperbola2d(HandleRef arg0) { }

        public static void delete_ModelData_IndexArray(HandleRef arg0) { }

        public static void delete_ModelData_IndexedTriangleSet(HandleRef arg0) { }

        public static void delete_ModelData_Instance(HandleRef arg0) { }

        public static void delete_ModelData_Material(HandleRef arg0) { }

        public static void delete_ModelData_MaterialHash(HandleRef arg0) { }

        public static void delete_ModelData_MaterialObject(HandleRef arg0) { }

        public static void delete_ModelData_MaterialObjectHash(HandleRef arg0) { }

        public static void delete_ModelData_MeshPatch(HandleRef arg0) { }

        public static void delete_ModelData_Model(HandleRef arg0) { }

        public static void delete_ModelData_ModelReader(HandleRef arg0) { }

        public static void delete_ModelData_ModelWriter(HandleRef arg0) { }

        public static void delete_ModelData_Model_CombinedElementVisitor_csharp(HandleRef arg0) { }

        public static void delete_ModelData_Model_ElementIterator(HandleRef arg0) { }

        public static void delete_ModelData_Model_ElementVisitor_csharp(HandleRef arg0) { }

        public static void delete_ModelData_Model_LayerIterator(HandleRef arg0) { }

        public static void delete_ModelData_Model_LayerVisitor_csharp(HandleRef arg0) { }

        public static void delete_ModelData_Model_VoidElementVisitor_csharp(HandleRef arg0) { }

        public static void delete_ModelData_OffsetCurve(HandleRef arg0) { }

        public static void delete_ModelData_OffsetCurve2d(HandleRef arg0) { }

        public static void delete_ModelData_OffsetSurface(HandleRef arg0) { }

        public static void delete_ModelData_OrderedWireIterator(HandleRef arg0) { }

        public static void delete_ModelData_OrientedShapeEqual(HandleRef arg0) { }

        public static void delete_ModelData_OrientedShapeHash(HandleRef arg0) { }

        public static void delete_ModelData_Parabola(HandleRef arg0) { }

        public static void delete_ModelData_Parabola2d(HandleRef arg0) { }

        public static void delete_ModelData_Point(HandleRef arg0) { }

        public static void delete_ModelData_Point2d(HandleRef arg0) { }

        public static void delete_ModelData_Point2dd(HandleRef arg0) { }

        public static void delete_ModelData_Point2df(HandleRef arg0) { }

        public static void delete_ModelData_Pointd(HandleRef arg0) { }

        public static void delete_ModelData_PolyShape(HandleRef arg0) { }

        public static void delete_ModelData_PolyVertexSet(HandleRef arg0) { }

        public static void delete_ModelData_SceneGraphElement(HandleRef arg0) { }

        public static void delete_ModelData_SceneGraphElementUniqueVisitor_csharp(HandleRef arg0) { }

        public static void delete_ModelData_SceneGraphElement_LayerIterator(HandleRef arg0) { }

        public static void delete_ModelData_Shape(HandleRef arg0) { }

        public static void delete_ModelData_ShapeList(HandleRef arg0) { }

        public static void delete_ModelData_Shape_Iterator(HandleRef arg0) { }

        public static void delete_ModelData_Shell(HandleRef arg0) { }

        public static void delete_ModelData_Solid(HandleRef arg0) { }

        public static void delete_ModelData_SphericalSurface(HandleRef arg0) { }

        public static void delete_ModelData_Surface(HandleRef arg0) { }

        public static void delete_ModelData_SurfaceHash(HandleRef arg0) { }

        public static void delete_ModelData_SurfaceOfLinearExtrusion(HandleRef arg0) { }

        public static void delete_ModelData_SurfaceOfRevolution(HandleRef arg0) { }

        public static void delete_ModelData_SweptSurface(HandleRef arg0) { }

        public static void delete_ModelData_TextProperties(HandleRef arg0) { }

        public static void delete_ModelData_Texture(HandleRef arg0) { }

        public static void delete_ModelData_TextureParameters(HandleRef arg0) { }

        public static void delete_ModelData_TextureSet(HandleRef arg0) { }

        public static void delete_ModelData_TextureSetHash(HandleRef arg0) { }

        public static void delete_ModelData_TextureSet_TextureIterator(HandleRef arg0) { }

        public static void delete_ModelData_TextureVisitor_csharp(HandleRef arg0) { }

        public static void delete_ModelData_ToroidalSurface(HandleRef arg0) { }

        public static void delete_ModelData_Transformation(HandleRef arg0) { }

        public static IntPtr new_BaseError_EvaluationLimit(HandleRef arg0) => NewHandle();

        public static IntPtr new_BaseError_MissingFile() => NewHandle();

        public static IntPtr new_BaseError_MissingModel() => NewHandle();

        public static IntPtr new_BaseError_MissingModule(HandleRef arg0) => NewHandle();

        public static IntPtr new_BaseError_UnexpectedFormat(HandleRef arg0) => NewHandle();

        public static IntPtr new_BaseError_UnexpectedProcessExit(int arg0) => NewHandle();

        public static IntPtr new_BaseError_UnsupportedFileVariant(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_BaseError_UnsupportedVersion__SWIG_0(HandleRef arg0, HandleRef arg1, HandleRef arg2) => NewHandle();

        public static IntPtr new_BaseError_UnsupportedVersion__SWIG_1(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_Base_Exception(HandleRef arg0) => NewHandle();

        public static IntPtr new_Base_LoggerAppender_csharp_Sentry(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_Base_LoggerAppender_csharp__SWIG_0() => NewHandle();

        public static IntPtr new_Base_LoggerAppender_csharp__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_Base_PublicObjectHash() => NewHandle();

        public static IntPtr new_Base_PublicObject_initialized() => NewHandle();

        public static IntPtr new_Base_ReaderStatistics() => NewHandle();

        public static IntPtr new_Base_ReaderStatistics_ErrorIterator(HandleRef arg0) => NewHandle();

        public static IntPtr new_Base_ReaderStatistics_MissingExternalReferencesIterator(HandleRef arg0) => NewHandle();

        public static IntPtr new_Base_UTF16StringHash() => NewHandle();

        public static IntPtr new_Base_UTF16String__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_Base_UTF16String__SWIG_1(string arg0) => NewHandle();

        public static IntPtr new_Base_Uuid__SWIG_0() => NewHandle();

        public static IntPtr new_Base_Uuid__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelCheck_IntersectionProblem() => NewHandle();

        public static IntPtr new_ModelCheck_ModelChecker() => NewHandle();

        public static IntPtr new_ModelCheck_PCurveContinuityProblem(int arg0, HandleRef arg1, HandleRef arg2) => NewHandle();

        public static IntPtr new_ModelCheck_ProblemVisitor_csharp() => NewHandle();

        public static IntPtr new_ModelCheck_SizeProblem(double arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelCheck_SurfaceContinuityProblem(int arg0, HandleRef arg1, HandleRef arg2) => NewHandle();

        public static IntPtr new_ModelCheck_TopologyProblem__SWIG_0(int arg0) => NewHandle();

        public static IntPtr new_ModelCheck_TopologyProblem__SWIG_1(int arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelCheck_VertexToleranceProblem(double arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelCheck_XmlReportGenerator(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelCheck_XmlReportGenerator_BRepCheckerMode() => NewHandle();

        public static IntPtr new_ModelData_AppearanceHash() => NewHandle();

        public static IntPtr new_ModelData_Appearance__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Appearance__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Appearance__SWIG_2(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Appearance__SWIG_3(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Appearance__SWIG_4(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Assembly__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Assembly__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Axis1Placement__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Axis1Placement__SWIG_1(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_Axis2Placement2d__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Axis2Placement2d__SWIG_1(HandleRef arg0, HandleRef arg1, bool arg2) => NewHandle();

        public static IntPtr new_ModelData_Axis2Placement2d__SWIG_2(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_Axis2Placement__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Axis2Placement__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2) => NewHandle();

        public static IntPtr new_ModelData_Axis3Placement__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Axis3Placement__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2) => NewHandle();

        public static IntPtr new_ModelData_Axis3Placement__SWIG_2(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_BIMBaseObject() => NewHandle();

        public static IntPtr new_ModelData_BIMConstructionElement() => NewHandle();

        public static IntPtr new_ModelData_BIMElement() => NewHandle();

        public static IntPtr new_ModelData_BIMGeometryElement() => NewHandle();

        public static IntPtr new_ModelData_BIMWall__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_BIMWall__SWIG_1(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_BIMWindow__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_BIMWindow__SWIG_1(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_BIMWriterParameters() => NewHandle();

        public static IntPtr new_ModelData_BaseObjectHash() => NewHandle();

        public static IntPtr new_ModelData_BaseObject_initialized() => NewHandle();

        public static IntPtr new_ModelData_BezierCurve2d__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_BezierCurve2d__SWIG_1(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_BezierCurve__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_BezierCurve__SWIG_1(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_BezierSurface__SWIG_0(HandleRef arg0, int arg1, int arg2) => NewHandle();

        public static IntPtr new_ModelData_BezierSurface__SWIG_1(HandleRef arg0, HandleRef arg1, int arg2, int arg3) => NewHandle();

        public static IntPtr new_ModelData_Box__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Box__SWIG_1(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_Curve2dHash() => NewHandle();

        public static IntPtr new_ModelData_Curve2d__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_CurveHash() => NewHandle();

        public static IntPtr new_ModelData_Curve__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_CylindricalSurface(HandleRef arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelData_Direction2d__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Direction2d__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Direction2d__SWIG_2(double arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelData_Direction__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Direction__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Direction__SWIG_2(double arg0, double arg1, double arg2) => NewHandle();

        public static IntPtr new_ModelData_Directiond2d__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Directiond2d__SWIG_1(double arg0) => NewHandle();

        public static IntPtr new_ModelData_Directiond2d__SWIG_2(double arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelData_Directiond__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Directiond__SWIG_1(double arg0) => NewHandle();

        public static IntPtr new_ModelData_Directiond__SWIG_2(double arg0, double arg1, double arg2) => NewHandle();

        public static IntPtr new_ModelData_Directionf2d__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Directionf2d__SWIG_1(float arg0) => NewHandle();

        public static IntPtr new_ModelData_Directionf2d__SWIG_2(float arg0, float arg1) => NewHandle();

        public static IntPtr new_ModelData_Directionf__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Directionf__SWIG_1(float arg0) => NewHandle();

        public static IntPtr new_ModelData_Directionf__SWIG_2(float arg0, float arg1, float arg2) => NewHandle();

        public static IntPtr new_ModelData_DrawingAngularDimension__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_DrawingAngularDimension__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2, HandleRef arg3, double arg4) => NewHandle();

        public static IntPtr new_ModelData_DrawingCurveSet() => NewHandle();

        public static IntPtr new_ModelData_DrawingDiametricDimension__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_DrawingDiametricDimension__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2, double arg3) => NewHandle();

        public static IntPtr new_ModelData_DrawingElementVisitor_csharp() => NewHandle();

        public static IntPtr new_ModelData_DrawingElementVoidVisitor_csharp() => NewHandle();

        public static IntPtr new_ModelData_DrawingHatch() => NewHandle();

        public static IntPtr new_ModelData_DrawingLayer__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_DrawingLayer__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_DrawingLayer__SWIG_2(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_DrawingLinearDimension__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_DrawingLinearDimension__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2, double arg3, int arg4) => NewHandle();

        public static IntPtr new_ModelData_DrawingLinearDimension__SWIG_2(HandleRef arg0, HandleRef arg1, HandleRef arg2, double arg3) => NewHandle();

        public static IntPtr new_ModelData_DrawingPiecewiseContour() => NewHandle();

        public static IntPtr new_ModelData_DrawingPointSet() => NewHandle();

        public static IntPtr new_ModelData_DrawingRadialDimension__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_DrawingRadialDimension__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2, double arg3) => NewHandle();

        public static IntPtr new_ModelData_DrawingSheet() => NewHandle();

        public static IntPtr new_ModelData_DrawingSheet_ViewIterator(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_DrawingText() => NewHandle();

        public static IntPtr new_ModelData_DrawingView_ElementIterator(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_DrawingView__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_DrawingView__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Drawing_LayerIterator(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Drawing_SheetIterator(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Drawing__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Drawing__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Edge__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Edge__SWIG_1(HandleRef arg0, double arg1, double arg2) => NewHandle();

        public static IntPtr new_ModelData_Edge__SWIG_2(HandleRef arg0, HandleRef arg1, HandleRef arg2) => NewHandle();

        public static IntPtr new_ModelData_Edge__SWIG_3(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_Ellipse(HandleRef arg0, double arg1, double arg2) => NewHandle();

        public static IntPtr new_ModelData_Ellipse2d(HandleRef arg0, double arg1, double arg2) => NewHandle();

        public static IntPtr new_ModelData_Face__SWIG_0(HandleRef arg0, bool arg1) => NewHandle();

        public static IntPtr new_ModelData_Face__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Face__SWIG_2(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_Face__SWIG_3(HandleRef arg0, double arg1, double arg2, double arg3, double arg4) => NewHandle();

        public static IntPtr new_ModelData_FileTextureHash() => NewHandle();

        public static IntPtr new_ModelData_FileTexture__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_FileTexture__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_FileTexture__SWIG_2(HandleRef arg0, int arg1) => NewHandle();

        public static IntPtr new_ModelData_FileTexture__SWIG_3(HandleRef arg0, int arg1, HandleRef arg2) => NewHandle();

        public static IntPtr new_ModelData_Hyperbola(HandleRef arg0, double arg1, double arg2) => NewHandle();

        public static IntPtr new_ModelData_Hyperbola2d(HandleRef arg0, double arg1, double arg2) => NewHandle();

        public static IntPtr new_ModelData_IndexArray() => NewHandle();

        public static IntPtr new_ModelData_IndexedTriangleSet(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Instance__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Instance__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Instance__SWIG_2(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_Instance__SWIG_3(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Instance__SWIG_4(HandleRef arg0, HandleRef arg1, HandleRef arg2) => NewHandle();

        public static IntPtr new_ModelData_Instance__SWIG_5(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_MaterialHash() => NewHandle();

        public static IntPtr new_ModelData_MaterialObjectHash() => NewHandle();

        public static IntPtr new_ModelData_MaterialObject__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_MaterialObject__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Material__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Material__SWIG_1(HandleRef arg0, HandleRef arg1, HandleRef arg2, HandleRef arg3, float arg4) => NewHandle();

        public static IntPtr new_ModelData_Material__SWIG_2(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_ModelReader() => NewHandle();

        public static IntPtr new_ModelData_ModelWriter() => NewHandle();

        public static IntPtr new_ModelData_Model_CombinedElementVisitor_csharp() => NewHandle();

        public static IntPtr new_ModelData_Model_ElementIterator__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Model_ElementIterator__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Model_ElementIterator__SWIG_2(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Model_ElementVisitor_csharp() => NewHandle();

        public static IntPtr new_ModelData_Model_LayerIterator(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Model_LayerVisitor_csharp() => NewHandle();

        public static IntPtr new_ModelData_Model_VoidElementVisitor_csharp() => NewHandle();

        public static IntPtr new_ModelData_Model__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Model__SWIG_1() => NewHandle();

        public static IntPtr new_ModelData_OffsetCurve(HandleRef arg0, double arg1, HandleRef arg2) => NewHandle();

        public static IntPtr new_ModelData_OffsetCurve2d(HandleRef arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelData_OffsetSurface(HandleRef arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelData_OrderedWireIterator(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_OrientedShapeEqual() => NewHandle();

        public static IntPtr new_ModelData_OrientedShapeHash() => NewHandle();

        public static IntPtr new_ModelData_Parabola(HandleRef arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelData_Parabola2d(HandleRef arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelData_Point2d__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Point2d__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Point2d__SWIG_2(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Point2d__SWIG_3(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Point2d__SWIG_4(double arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelData_Point2dd__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Point2dd__SWIG_1(double arg0) => NewHandle();

        public static IntPtr new_ModelData_Point2dd__SWIG_2(double arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelData_Point2dd__SWIG_3(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Point2dd__SWIG_4(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Point2df__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Point2df__SWIG_1(float arg0) => NewHandle();

        public static IntPtr new_ModelData_Point2df__SWIG_2(float arg0, float arg1) => NewHandle();

        public static IntPtr new_ModelData_Point2df__SWIG_3(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Point2df__SWIG_4(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Point__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Point__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Point__SWIG_2(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Point__SWIG_3(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Point__SWIG_4(double arg0, double arg1, double arg2) => NewHandle();

        public static IntPtr new_ModelData_Pointd__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Pointd__SWIG_1(double arg0) => NewHandle();

        public static IntPtr new_ModelData_Pointd__SWIG_2(double arg0, double arg1, double arg2) => NewHandle();

        public static IntPtr new_ModelData_Pointd__SWIG_3(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Pointd__SWIG_4(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_SceneGraphElementUniqueVisitor_csharp(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_SceneGraphElement_LayerIterator(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_ShapeList() => NewHandle();

        public static IntPtr new_ModelData_Shape_Iterator__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Shape_Iterator__SWIG_1(HandleRef arg0, int arg1) => NewHandle();

        public static IntPtr new_ModelData_Shape__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Shell(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Solid(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_SphericalSurface(HandleRef arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelData_SurfaceHash() => NewHandle();

        public static IntPtr new_ModelData_SurfaceOfLinearExtrusion(HandleRef arg0, HandleRef arg1) => NewHandle();

        public static IntPtr new_ModelData_SurfaceOfRevolution(HandleRef arg0, HandleRef arg1, HandleRef arg2) => NewHandle();

        public static IntPtr new_ModelData_Surface__SWIG_0(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_TextProperties() => NewHandle();

        public static IntPtr new_ModelData_TextureParameters(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_TextureSet(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_TextureSetHash() => NewHandle();

        public static IntPtr new_ModelData_TextureSet_TextureIterator(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_TextureVisitor_csharp() => NewHandle();

        public static IntPtr new_ModelData_ToroidalSurface(HandleRef arg0, double arg1, double arg2) => NewHandle();

        public static IntPtr new_ModelData_Transformation__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Transformation__SWIG_1(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Transformation__SWIG_2(HandleRef arg0) => NewHandle();

        public static IntPtr new_ModelData_Transformation__SWIG_3(HandleRef arg0, double arg1, HandleRef arg2, double arg3) => NewHandle();

        public static IntPtr new_ModelData_Transformation__SWIG_4(HandleRef arg0, double arg1, HandleRef arg2) => NewHandle();

        public static IntPtr new_ModelData_Transformation__SWIG_5(HandleRef arg0, double arg1) => NewHandle();

        public static IntPtr new_ModelData_Transformation__SWIG_6(HandleRef arg0, HandleRef arg1) => NewHandle();
    }
}
