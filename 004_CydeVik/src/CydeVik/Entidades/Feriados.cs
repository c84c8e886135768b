/*
 * Holds a single date, with no parsing or behaviour of its own.
 */
using System;

namespace CydeVik.Entidades
{
    public class Feriados
    {
        public DateTime Data { get; set; }
    }
}
