using System.Runtime.CompilerServices;

// The tests reach HolidayChecker and the formatter's internal members.
[assembly: InternalsVisibleTo("Tests")]
