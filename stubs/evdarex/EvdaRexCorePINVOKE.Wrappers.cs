// Stand-in for the CAD Exchanger SDK's native layer (SWIG P/Invoke entry points of the wrapper types that 037 declares in its own
// files beside the first commit's): no native library; new objects get opaque handles, queries answer empty.
using System;
using System.Runtime.InteropServices;

namespace evdarex
{
    public static partial class EvdaRexCorePINVOKE
    {
        /// <summary>
        /// Does nothing here, where the SDK marks the progress status as cancelled.
        /// </summary>
        public static void Base_ProgressStatus_Cancel(HandleRef arg0) { }

        /// <summary>
        /// Delegates passed to the director_connect entry points are dropped, so C# overrides of
        /// checkers, observers and visitors are never called back, unlike in the SDK, which calls
        /// them.
        /// </summary>
        public static void Base_ProgressStatus_CancellationChecker_director_connect(HandleRef arg0, Delegate arg1) { }

        public static void Base_ProgressStatus_Observer_SetAllNotifyingThreads(HandleRef arg0) { }

        public static void Base_ProgressStatus_Observer_director_connect(HandleRef arg0, Delegate arg1, Delegate arg2, Delegate arg3) { }

        public static void Base_ProgressStatus_Register(HandleRef arg0, HandleRef arg1) { }

        public static void Base_ProgressStatus_SetCancellationChecker(HandleRef arg0, HandleRef arg1) { }

        public static void Base_ProgressStatus_Unregister(HandleRef arg0, HandleRef arg1) { }

        /// <summary>
        /// Transfer and WriteFile always report failure here, where the SDK's writer returns true
        /// once it has transferred or written the model.
        /// </summary>
        public static bool Base_Writer_Transfer(HandleRef arg0, HandleRef arg1) => false;

        public static bool Base_Writer_WriteFile(HandleRef arg0, HandleRef arg1) => false;

        public static IntPtr CAT_ReaderParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr Creo_ReaderParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr FBX_ReaderParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr FBX_WriterParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr FBX_Writer_SWIGUpcast(IntPtr arg0) => arg0;

        public static void FBX_Writer_SetParameters(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr IFC_ReaderParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr INV_ReaderParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr JT_ReaderParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr JT_WriterParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr JT_Writer_SWIGUpcast(IntPtr arg0) => arg0;

        public static void JT_Writer_SetParameters(HandleRef arg0, HandleRef arg1) { }

        public static void ModelCheck_BaseProblem_Accept(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelCheck_ContinuityProblem_SWIGSmartPtrUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelCheck_CurveContinuityProblem_SWIGSmartPtrUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_BIMMaterial_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_BIMModel_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_BIMPropertyLibrary_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_BRepRepresentation_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_BSplineCurve2d_SWIGUpcast(IntPtr arg0) => arg0;

        /// <summary>
        /// Add discards its element here, so these lists stay empty, where the SDK appends it.
        /// </summary>
        public static void ModelData_ColorList_Add(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_ColorObject_SWIGUpcast(IntPtr arg0) => arg0;

        /// <summary>
        /// Channels read 0 whatever the color was built with, since new_ModelData_Color__SWIG_1
        /// ignores its four components, where the SDK returns the stored values.
        /// </summary>
        public static float ModelData_Color_A(HandleRef arg0) => 0;

        public static float ModelData_Color_B(HandleRef arg0) => 0;

        public static float ModelData_Color_G(HandleRef arg0) => 0;

        public static float ModelData_Color_R(HandleRef arg0) => 0;

        public static IntPtr ModelData_ConfigurationManager_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_Conic2d_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_Conic_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_DoubleList_Add(HandleRef arg0, double arg1) { }

        public static IntPtr ModelData_ElementarySurface_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_IntList_Add(HandleRef arg0, int arg1) { }

        public static IntPtr ModelData_Layer_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_PMITable_SWIGUpcast(IntPtr arg0) => arg0;

        /// <summary>
        /// Cast always gives a null pointer, so a cast to a part never succeeds here, where the SDK
        /// succeeds for objects that are parts.
        /// </summary>
        public static IntPtr ModelData_Part_Cast(HandleRef arg0) => IntPtr.Zero;

        public static int ModelData_Part_GetTypeId() => 0;

        /// <summary>
        /// Always a null pointer here, where the SDK returns the polygonal representation the part
        /// holds.
        /// </summary>
        public static IntPtr ModelData_Part_PolyRepresentation(HandleRef arg0, int arg1) => IntPtr.Zero;

        public static IntPtr ModelData_Part_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_PixMapTexture_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_Point2dList_Add(HandleRef arg0, HandleRef arg1) { }

        public static void ModelData_PointList_Add(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_PolyRepresentation_Get(HandleRef arg0) => IntPtr.Zero;

        public static IntPtr ModelData_PolyRepresentation_SWIGUpcast(IntPtr arg0) => arg0;

        /// <summary>
        /// Element is always null and Size always 0, so a loop over a shape list runs no times
        /// here.
        /// </summary>
        public static IntPtr ModelData_PolyShapeList_Element(HandleRef arg0, uint arg1) => IntPtr.Zero;

        public static uint ModelData_PolyShapeList_Size(HandleRef arg0) => 0;

        public static void ModelData_PropertyTable_Accept(HandleRef arg0, HandleRef arg1) { }

        /// <summary>
        /// Answers false although Accept visits no property here, where the SDK's IsEmpty and
        /// Accept agree on the table's contents.
        /// </summary>
        public static bool ModelData_PropertyTable_IsEmpty(HandleRef arg0) => false;

        public static IntPtr ModelData_PropertyTable_SWIGUpcast(IntPtr arg0) => arg0;

        /// <summary>
        /// The time value always reads 0, since the setter below discards its argument, where the
        /// SDK stores it.
        /// </summary>
        public static long ModelData_PropertyTable_TimeType_myValue_get(HandleRef arg0) => 0;

        public static void ModelData_PropertyTable_TimeType_myValue_set(HandleRef arg0, long arg1) { }

        public static void ModelData_PropertyTable_Visitor_director_connect(HandleRef arg0, Delegate arg1, Delegate arg2, Delegate arg3, Delegate arg4, Delegate arg5, Delegate arg6, Delegate arg7, Delegate arg8) { }

        public static IntPtr ModelData_SceneGraphElementVisitorDecorator_SWIGUpcast(IntPtr arg0) => arg0;

        /// <summary>
        /// Every transformation hashes to 0 here, so all of them collide, where the SDK hashes the
        /// transformation's values.
        /// </summary>
        public static uint ModelData_TransformationHash_Apply(HandleRef arg0, HandleRef arg1) => 0;

        public static IntPtr ModelData_TrimmedCurve2d_SWIGUpcast(IntPtr arg0) => arg0;

        public static void ModelData_Vector2dList_Add(HandleRef arg0, HandleRef arg1) { }

        public static double ModelData_Vector2d_X(HandleRef arg0) => 0;

        public static double ModelData_Vector2d_Y(HandleRef arg0) => 0;

        public static void ModelData_VectorList_Add(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr ModelData_Vector_SWIGUpcast(IntPtr arg0) => arg0;

        /// <summary>
        /// Coordinates read 0 here whatever was passed to new_ModelData_Vector__SWIG_1 or
        /// new_ModelData_Vectorf__SWIG_1, which discard their arguments; the SDK keeps them.
        /// </summary>
        public static double ModelData_Vectord_X(HandleRef arg0) => 0;

        public static double ModelData_Vectord_Y(HandleRef arg0) => 0;

        public static double ModelData_Vectord_Z(HandleRef arg0) => 0;

        public static void ModelData_VectorfList_Add(HandleRef arg0, HandleRef arg1) { }

        public static float ModelData_Vectorf_X(HandleRef arg0) => 0;

        public static float ModelData_Vectorf_Y(HandleRef arg0) => 0;

        public static float ModelData_Vectorf_Z(HandleRef arg0) => 0;

        public static IntPtr ModelData_Vertex_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_Wire_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_WriterParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr ModelData_XYZ_SWIGUpcast(IntPtr arg0) => arg0;

        public static double ModelData_XYZd_X(HandleRef arg0) => 0;

        public static double ModelData_XYZd_Y(HandleRef arg0) => 0;

        public static double ModelData_XYZd_Z(HandleRef arg0) => 0;

        public static IntPtr ModelData_XY_SWIGUpcast(IntPtr arg0) => arg0;

        public static double ModelData_XYd_X(HandleRef arg0) => 0;

        public static double ModelData_XYd_Y(HandleRef arg0) => 0;

        public static float ModelData_XYf_X(HandleRef arg0) => 0;

        public static float ModelData_XYf_Y(HandleRef arg0) => 0;

        public static IntPtr NX_ReaderParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr OBJ_ReaderParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr SLDE_ReaderParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr SLD_ReaderParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr STEP_ReaderParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr STEP_WriterParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr STEP_Writer_SWIGUpcast(IntPtr arg0) => arg0;

        public static void STEP_Writer_SetParameters(HandleRef arg0, HandleRef arg1) { }

        public static IntPtr STL_ReaderParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr STL_WriterParameters_SWIGUpcast(IntPtr arg0) => arg0;

        public static IntPtr STL_Writer_SWIGUpcast(IntPtr arg0) => arg0;

        public static void STL_Writer_SetParameters(HandleRef arg0, HandleRef arg1) { }

        /// <summary>
        /// The delete entry points free nothing here, where the SDK releases the native object
        /// behind the handle.
        /// </summary>
        public static void delete_Base_MissingExternalReference(HandleRef arg0) { }

        public static void delete_Base_ProgressStatus(HandleRef arg0) { }

        public static void delete_Base_ProgressStatus_CancellationChecker_csharp(HandleRef arg0) { }

        public static void delete_Base_ProgressStatus_Observer_csharp(HandleRef arg0) { }

        public static void delete_Base_UuidData(HandleRef arg0) { }

        public static void delete_Base_Writer(HandleRef arg0) { }

        public static void delete_Base_WriterParameters(HandleRef arg0) { }

        public static void delete_CAT_ReaderParameters(HandleRef arg0) { }

        public static void delete_Creo_ReaderParameters(HandleRef arg0) { }

        public static void delete_FBX_ReaderParameters(HandleRef arg0) { }

        public static void delete_FBX_Writer(HandleRef arg0) { }

        public static void delete_FBX_WriterParameters(HandleRef arg0) { }

        public static void delete_IFC_ReaderParameters(HandleRef arg0) { }

        public static void delete_INV_ReaderParameters(HandleRef arg0) { }

        public static void delete_JT_ReaderParameters(HandleRef arg0) { }

        public static void delete_JT_Writer(HandleRef arg0) { }

        public static void delete_JT_WriterParameters(HandleRef arg0) { }

        public static void delete_ModelCheck_BRepChecker(HandleRef arg0) { }

        public static void delete_ModelCheck_BaseProblem(HandleRef arg0) { }

        public static void delete_ModelCheck_ContinuityProblem(HandleRef arg0) { }

        public static void delete_ModelCheck_CurveContinuityProblem(HandleRef arg0) { }

        public static void delete_ModelCheck_DeviationSegment(HandleRef arg0) { }

        public static void delete_ModelData_BIMMaterial(HandleRef arg0) { }

        public static void delete_ModelData_BIMModel(HandleRef arg0) { }

        public static void delete_ModelData_BIMPropertyLibrary(HandleRef arg0) { }

        public static void delete_ModelData_BIMVisitor(HandleRef arg0) { }

        public static void delete_ModelData_BRepRepresentation(HandleRef arg0) { }

        public static void delete_ModelData_BSplineCurve2d(HandleRef arg0) { }

        public static void delete_ModelData_Color(HandleRef arg0) { }

        public static void delete_ModelData_ColorList(HandleRef arg0) { }

        public static void delete_ModelData_ColorObject(HandleRef arg0) { }

        public static void delete_ModelData_ConfigurationManager(HandleRef arg0) { }

        public static void delete_ModelData_Conic(HandleRef arg0) { }

        public static void delete_ModelData_Conic2d(HandleRef arg0) { }

        public static void delete_ModelData_DoubleList(HandleRef arg0) { }

        public static void delete_ModelData_DoubleMatrix(HandleRef arg0) { }

        public static void delete_ModelData_ElementarySurface(HandleRef arg0) { }

        public static void delete_ModelData_IntList(HandleRef arg0) { }

        public static void delete_ModelData_Layer(HandleRef arg0) { }

        public static void delete_ModelData_LineProperties(HandleRef arg0) { }

        public static void delete_ModelData_PMITable(HandleRef arg0) { }

        public static void delete_ModelData_Part(HandleRef arg0) { }

        public static void delete_ModelData_PixMapTexture(HandleRef arg0) { }

        public static void delete_ModelData_Point2dList(HandleRef arg0) { }

        public static void delete_ModelData_PointList(HandleRef arg0) { }

        public static void delete_ModelData_PolyRepresentation(HandleRef arg0) { }

        public static void delete_ModelData_PolyShapeList(HandleRef arg0) { }

        public static void delete_ModelData_PropertyTable(HandleRef arg0) { }

        public static void delete_ModelData_PropertyTable_TimeType(HandleRef arg0) { }

        public static void delete_ModelData_PropertyTable_Visitor_csharp(HandleRef arg0) { }

        public static void delete_ModelData_Ratio(HandleRef arg0) { }

        public static void delete_ModelData_SceneGraphElementVisitorDecorator(HandleRef arg0) { }

        public static void delete_ModelData_Transformation2d(HandleRef arg0) { }

        public static void delete_ModelData_TransformationHash(HandleRef arg0) { }

        public static void delete_ModelData_TrimmedCurve2d(HandleRef arg0) { }

        public static void delete_ModelData_Vector(HandleRef arg0) { }

        public static void delete_ModelData_Vector2d(HandleRef arg0) { }

        public static void delete_ModelData_Vector2dList(HandleRef arg0) { }

        public static void delete_ModelData_VectorList(HandleRef arg0) { }

        public static void delete_ModelData_Vectord(HandleRef arg0) { }

        public static void delete_ModelData_Vectorf(HandleRef arg0) { }

        public static void delete_ModelData_VectorfList(HandleRef arg0) { }

        public static void delete_ModelData_Vertex(HandleRef arg0) { }

        public static void delete_ModelData_Wire(HandleRef arg0) { }

        public static void delete_ModelData_WriterParameters(HandleRef arg0) { }

        public static void delete_ModelData_XY(HandleRef arg0) { }

        public static void delete_ModelData_XYZ(HandleRef arg0) { }

        public static void delete_ModelData_XYZd(HandleRef arg0) { }

        public static void delete_ModelData_XYd(HandleRef arg0) { }

        public static void delete_ModelData_XYf(HandleRef arg0) { }

        public static void delete_NX_ReaderParameters(HandleRef arg0) { }

        public static void delete_OBJ_ReaderParameters(HandleRef arg0) { }

        public static void delete_SLDE_ReaderParameters(HandleRef arg0) { }

        public static void delete_SLD_ReaderParameters(HandleRef arg0) { }

        public static void delete_STEP_ReaderParameters(HandleRef arg0) { }

        public static void delete_STEP_Writer(HandleRef arg0) { }

        public static void delete_STEP_WriterParameters(HandleRef arg0) { }

        public static void delete_STL_ReaderParameters(HandleRef arg0) { }

        public static void delete_STL_Writer(HandleRef arg0) { }

        public static void delete_STL_WriterParameters(HandleRef arg0) { }

        public static IntPtr new_Base_ProgressStatus() => NewHandle();

        public static IntPtr new_Base_ProgressStatus_CancellationChecker_csharp() => NewHandle();

        public static IntPtr new_Base_ProgressStatus_Observer_csharp() => NewHandle();

        /// <summary>
        /// The bytes are ignored here, where the SDK stores them in the new UUID data.
        /// </summary>
        public static IntPtr new_Base_UuidData(byte[] arg0) => NewHandle();

        public static IntPtr new_CAT_ReaderParameters() => NewHandle();

        public static IntPtr new_Creo_ReaderParameters() => NewHandle();

        public static IntPtr new_FBX_ReaderParameters() => NewHandle();

        public static IntPtr new_FBX_Writer() => NewHandle();

        public static IntPtr new_FBX_WriterParameters() => NewHandle();

        public static IntPtr new_IFC_ReaderParameters() => NewHandle();

        public static IntPtr new_INV_ReaderParameters() => NewHandle();

        public static IntPtr new_JT_ReaderParameters() => NewHandle();

        public static IntPtr new_JT_Writer() => NewHandle();

        public static IntPtr new_JT_WriterParameters() => NewHandle();

        public static IntPtr new_ModelData_ColorList() => NewHandle();

        public static IntPtr new_ModelData_Color__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Color__SWIG_1(float arg0, float arg1, float arg2, float arg3) => NewHandle();

        public static IntPtr new_ModelData_DoubleList() => NewHandle();

        public static IntPtr new_ModelData_IntList() => NewHandle();

        public static IntPtr new_ModelData_Point2dList() => NewHandle();

        public static IntPtr new_ModelData_PointList() => NewHandle();

        public static IntPtr new_ModelData_PropertyTable_TimeType() => NewHandle();

        public static IntPtr new_ModelData_PropertyTable_Visitor_csharp() => NewHandle();

        public static IntPtr new_ModelData_Transformation2d() => NewHandle();

        public static IntPtr new_ModelData_TransformationHash() => NewHandle();

        public static IntPtr new_ModelData_Vector2dList() => NewHandle();

        public static IntPtr new_ModelData_VectorList() => NewHandle();

        public static IntPtr new_ModelData_Vector__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Vector__SWIG_1(double arg0, double arg1, double arg2) => NewHandle();

        public static IntPtr new_ModelData_VectorfList() => NewHandle();

        public static IntPtr new_ModelData_Vectorf__SWIG_0() => NewHandle();

        public static IntPtr new_ModelData_Vectorf__SWIG_1(float arg0, float arg1, float arg2) => NewHandle();

        public static IntPtr new_ModelData_WriterParameters() => NewHandle();

        public static IntPtr new_ModelData_XYZ() => NewHandle();

        public static IntPtr new_NX_ReaderParameters() => NewHandle();

        public static IntPtr new_OBJ_ReaderParameters() => NewHandle();

        public static IntPtr new_SLDE_ReaderParameters() => NewHandle();

        public static IntPtr new_SLD_ReaderParameters() => NewHandle();

        public static IntPtr new_STEP_ReaderParameters() => NewHandle();

        public static IntPtr new_STEP_Writer() => NewHandle();

        public static IntPtr new_STEP_WriterParameters() => NewHandle();

        public static IntPtr new_STL_ReaderParameters() => NewHandle();

        public static IntPtr new_STL_Writer() => NewHandle();

        public static IntPtr new_STL_WriterParameters() => NewHandle();
    }
}
