' Stand-in for Excel, a host program that can't be had here, and its COM interop types: the
' interfaces the exporter of 008_RalleRex calls, with only the members it uses, dispatched by name
' (IDispatch). Written from the exporter's calls. Members that return Object are dynamic in C#
' once embedded (EmbedInteropTypes), as Excel's own interop types are. VB declares the indexed
' properties (Range, Offset, Address) that C# source can't.
Imports System.Runtime.InteropServices

<Assembly: Guid("6C4D2E5A-93B1-4F7E-9D21-3A5B8E0C1F42")>
<Assembly: ImportedFromTypeLib("Excel")>

Namespace Microsoft.Office.Interop.Excel

    Public Enum XlHAlign
        xlHAlignCenter = -4108
        xlHAlignLeft = -4131
        xlHAlignRight = -4152
    End Enum

    Public Enum XlLineStyle
        xlContinuous = 1
        xlDot = -4118
    End Enum

    Public Enum XlBorderWeight
        xlHairline = 1
        xlThin = 2
        xlMedium = -4138
    End Enum

    Public Enum XlColorIndex
        xlColorIndexAutomatic = -4105
    End Enum

    Public Enum XlPattern
        xlPatternCrissCross = 16
    End Enum

    Public Enum XlChartType
        xlXYScatterLines = 74
    End Enum

    Public Enum XlAxisType
        xlValue = 2
    End Enum

    Public Enum XlAxisGroup
        xlPrimary = 1
    End Enum

    Public Enum XlReferenceStyle
        xlA1 = 1
    End Enum

    Public Enum XlFormatConditionType
        xlExpression = 2
    End Enum

    Public Enum XlFormatConditionOperator
        xlEqual = 3
    End Enum

    ''' <summary>
    ''' Unlike Excel's own interop assembly, where Application carries a CoClass attribute so that
    ''' New Application() starts Excel, this interface has none and cannot be created with New. Its
    ''' interface ID, like that of every interface in this stub, is not the one Excel's type library
    ''' uses.
    ''' </summary>
    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A11"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Application
        ReadOnly Property Workbooks As Workbooks
        ReadOnly Property ActiveWindow As Window
        Property Visible As Boolean
        Property ScreenUpdating As Boolean
        Sub Quit()
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A12"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Workbooks
        Function Add(Optional Template As Object = Nothing) As Workbook
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A13"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Workbook
        ReadOnly Property Worksheets As Sheets
        ReadOnly Property Sheets As Sheets
        ReadOnly Property ActiveSheet As Object
        ''' <summary>
        ''' Name can be set here, whereas Excel's Workbook.Name is read-only and changes only when
        ''' the workbook is saved under a new name.
        ''' </summary>
        Property Name As String
        ReadOnly Property Names As Names
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A14"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Sheets
        Inherits IEnumerable
        Function Add(Optional Before As Object = Nothing, Optional After As Object = Nothing, Optional Count As Object = Nothing, Optional Type As Object = Nothing) As Object
        ReadOnly Property Count As Integer
        Default ReadOnly Property Item(Index As Object) As Object
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A15"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Window
        Property SplitRow As Integer
        Property FreezePanes As Boolean
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A16"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface _Worksheet
        Property Name As String
        ReadOnly Property Index As Integer
        ReadOnly Property Cells As Range
        ReadOnly Property Range(Cell1 As Object, Optional Cell2 As Object = Nothing) As Range
        ReadOnly Property Shapes As Shapes
        Function OLEObjects(Optional Index As Object = Nothing) As Object
        Function ChartObjects(Optional Index As Object = Nothing) As Object
        Sub [Select](Optional Replace As Object = Nothing)
        Sub Delete()
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A17"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Worksheet
        Inherits _Worksheet
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A18"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Range
        Inherits IEnumerable
        Default Property Item(RowIndex As Object, Optional ColumnIndex As Object = Nothing) As Object
        ReadOnly Property Cells As Range
        Property Value2 As Object
        Property Value(Optional RangeValueDataType As Object = Nothing) As Object
        Property Name As Object
        Property HorizontalAlignment As Object
        Property NumberFormat As Object
        Function Merge(Optional Across As Object = Nothing) As Object
        ReadOnly Property Interior As Interior
        ReadOnly Property Font As Font
        ReadOnly Property Borders As Borders
        Function BorderAround(Optional LineStyle As Object = Nothing, Optional Weight As XlBorderWeight = XlBorderWeight.xlThin, Optional ColorIndex As XlColorIndex = XlColorIndex.xlColorIndexAutomatic, Optional Color As Object = Nothing) As Object
        ReadOnly Property Offset(Optional RowOffset As Object = Nothing, Optional ColumnOffset As Object = Nothing) As Range
        ReadOnly Property Row As Integer
        ReadOnly Property Column As Integer
        ReadOnly Property Address(Optional RowAbsolute As Object = Nothing, Optional ColumnAbsolute As Object = Nothing, Optional ReferenceStyle As XlReferenceStyle = XlReferenceStyle.xlA1, Optional External As Object = Nothing, Optional RelativeTo As Object = Nothing) As String
        ReadOnly Property EntireColumn As Range
        Function AutoFit() As Object
        Property Hidden As Object
        Property ColumnWidth As Object
        Property RowHeight As Object
        ReadOnly Property Left As Object
        ReadOnly Property Top As Object
        ReadOnly Property Width As Object
        ReadOnly Property Height As Object
        ReadOnly Property FormatConditions As FormatConditions
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A19"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Interior
        Property Color As Object
        Property Pattern As Object
        Property PatternColor As Object
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A1A"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Font
        Property Bold As Object
        Property Size As Object
        Property Color As Object
    End Interface

    ''' <summary>
    ''' This Borders has no Item indexer. In Excel, Borders(xlEdgeBottom) and the like return a
    ''' single edge's Border, but here only the properties of the whole collection can be reached.
    ''' </summary>
    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A1B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Borders
        Property Weight As Object
        Property Color As Object
        Property LineStyle As Object
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A1C"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Border
        Property Color As Object
        Property LineStyle As Object
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A1D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface FormatConditions
        Function Add(Type As XlFormatConditionType, Optional [Operator] As Object = Nothing, Optional Formula1 As Object = Nothing, Optional Formula2 As Object = Nothing, Optional String1 As Object = Nothing, Optional TextOperator As Object = Nothing, Optional DateOperator As Object = Nothing, Optional ScopeType As Object = Nothing) As Object
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A1E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Names
        Inherits IEnumerable
        Function Add(Optional Name As Object = Nothing, Optional RefersTo As Object = Nothing, Optional Visible As Object = Nothing, Optional MacroType As Object = Nothing, Optional ShortcutKey As Object = Nothing, Optional Category As Object = Nothing, Optional NameLocal As Object = Nothing, Optional RefersToLocal As Object = Nothing, Optional CategoryLocal As Object = Nothing, Optional RefersToR1C1 As Object = Nothing, Optional RefersToR1C1Local As Object = Nothing) As Name
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A1F"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Name
        Property Name As String
        ReadOnly Property RefersToRange As Range
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A20"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Shapes
        Function AddOLEObject(Optional ClassType As Object = Nothing, Optional Filename As Object = Nothing, Optional Link As Object = Nothing, Optional DisplayAsIcon As Object = Nothing, Optional IconFileName As Object = Nothing, Optional IconIndex As Object = Nothing, Optional IconLabel As Object = Nothing, Optional Left As Object = Nothing, Optional Top As Object = Nothing, Optional Width As Object = Nothing, Optional Height As Object = Nothing) As Shape
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A21"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Shape
        Property Name As String
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A22"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface ChartObjects
        Function Add(Left As Double, Top As Double, Width As Double, Height As Double) As ChartObject
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A23"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface ChartObject
        ReadOnly Property Chart As Chart
        ReadOnly Property Border As Border
        ReadOnly Property Interior As Interior
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A24"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Chart
        Function SeriesCollection(Optional Index As Object = Nothing) As Object
        Property HasTitle As Boolean
        Property HasLegend As Boolean
        ReadOnly Property PlotArea As PlotArea
        Function Axes(Optional Type As Object = Nothing, Optional AxisGroup As XlAxisGroup = XlAxisGroup.xlPrimary) As Object
    End Interface

    <ComImport, Guid("5E1B8F40-2C7A-4D93-8A6E-0F3C9B7D2A25"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface PlotArea
        ReadOnly Property Interior As Interior
        ReadOnly Property Border As Border
    End Interface

End Namespace
