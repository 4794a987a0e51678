/*
 * Medicament reference list table; every column comes from BaseReferenceList.
 */
using SQLite;

namespace brivaria.ibdfighter
{
    public class list_medicament : BaseReferenceList
    {
    }
}
