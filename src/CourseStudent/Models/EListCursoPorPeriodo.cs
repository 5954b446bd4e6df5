/*
 * Groups a student's course entries under one period heading, keeping the title and the list given
 * to the constructor.
 */
using System;
using System.Collections.Generic;

namespace MiroLia.CourseStudent.Models;

public class EListCursoPorPeriodo
    {
        public EListCursoPorPeriodo(String periodTitle, List<ECursoXEstudiante> informacionCursoXEstudiante)
        {
            PeriodTitle = periodTitle;
            // Keeps the caller's list reference, so later changes to that list show here.
            this.informacionCursoXEstudiante = informacionCursoXEstudiante;
        }
        public String PeriodTitle { get; set; }
        public List<ECursoXEstudiante> informacionCursoXEstudiante { get; set; }
    }
