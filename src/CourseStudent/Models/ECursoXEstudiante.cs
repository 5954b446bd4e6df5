/*
 * Holds one course a student takes, pairing the course's data (code, year, period, name, schedule,
 * professor, grade and Teams link) with the label strings shown beside each value. Values arrive
 * through the single constructor and can still be changed afterwards through the public setters.
 */
using System;

namespace MiroLia.CourseStudent.Models;
public class ECursoXEstudiante
    {
        /// <summary>
        /// Copies each argument into the property of the same name; class_Schedule_GUID is the one
        /// property it does not set.
        /// </summary>
        public ECursoXEstudiante(string course_ID, int year, string period, string course_Name,
            string schedule_Desc, string professor_Name, string grade, string codeLbl,
            string periodLbl, string scheduleLbl, string professorLbl, string gradeLbl, string title, string courseLbl,
            string teamsUrlLbl, string teamsUrl, string teamsUrlDescriptionLbl)
        {
            this.course_ID = course_ID;
            this.year = year;
            this.period = period;
            this.course_Name = course_Name;
            this.schedule_Desc = schedule_Desc;
            this.professor_Name = professor_Name;
            this.grade = grade;
            this.codeLbl = codeLbl;
            this.periodLbl = periodLbl;
            this.scheduleLbl = scheduleLbl;
            this.professorLbl = professorLbl;
            this.gradeLbl = gradeLbl;
            this.title = title;
            this.courseLbl = courseLbl;
            this.teamsUrlLbl = teamsUrlLbl;
            this.teamsUrl = teamsUrl;
            this.teamsUrlDescriptionLbl = teamsUrlDescriptionLbl;
        }
        /// <summary>
        /// Because the constructor skips it, this starts as an empty string rather than null until
        /// a caller assigns it.
        /// </summary>
        public string class_Schedule_GUID { get; set; } = String.Empty;
        public string course_ID { get; set; }
        public int year { get; set; }
        public string period { get; set; }
        public string course_Name { get; set; }
        public string schedule_Desc { get; set; }
        public string professor_Name { get; set; }
        public string grade { get; set; }
        public string codeLbl { get; set; }
        public string periodLbl { get; set; }
        public string scheduleLbl { get; set; }
        public string professorLbl { get; set; }
        public string gradeLbl { get; set; }
        public string title { get; set; }
        public string courseLbl { get; set; }
        /// <summary>
        /// These three initializers are replaced by the constructor's arguments, so a null argument
        /// still leaves the property null.
        /// </summary>
        public string teamsUrlLbl { get; set; } = String.Empty;
        public string teamsUrl { get; set; } = String.Empty;
        public string teamsUrlDescriptionLbl { get; set; } = String.Empty;
    }
