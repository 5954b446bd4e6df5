/*
 * Loads the map points and the classroom list for one campus from JSON files embedded in the
 * assembly. The sede code passed to the constructor chooses the files: "SP" selects the SanPedro
 * files, and any other value, null included, selects the Heredia files. Address entries are copied
 * with visible set from whether they carry an image. Classroom entries are rewritten as display
 * text with labels for floor, room and building. Both lists are built once, in the constructor,
 * and exposed as public properties.
 */
using MiroLia.UniversityMap.Models;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MiroLia.UniversityMap.ViewModel
{
    public class UniversityMapViewModel
    {
        public List<Address> listAddresses { get; set; }
        public List<ListClassroom> listClassrooms { get; set; }

        public UniversityMapViewModel(string sede)
        {
            listAddresses = GetAddresses(sede);
            listClassrooms = GetlistClassrooms(sede);
        }

        public List<Address> GetAddresses(string sede)
        {
            var listAddresses = new List<Address>();

            // The comparison is exact and case-sensitive, so "sp" falls through to the Heredia
            // branch.
            if (sede == "SP")
            {
                // The deserialized wrapper needs both Addresses and address filled; a null at
                // either level throws and aborts the constructor.
                foreach (var ob in this.GetAddressHeadquarter("SanPedro.json").Addresses.address)
                {
                    var name = ob.name;
                    var latitude = ob.latitude;
                    var logitude = ob.longitude;
                    var image = ob.image;
                    var visible = false;

                    // An empty image string hides the image. A null image counts as different from
                    // "" and so sets visible to true.
                    if(image != "")
                    {
                        visible = true;
                    }

                    listAddresses.Add(new Address
                    {
                        name = name,
                        latitude = latitude,
                        longitude = logitude,
                        image = image,
                        visible = visible
                    }
                    );
                }
            }
            else
            {
                // Same copying as the SP branch, reading the Heredia file instead.
                foreach (var ob in this.GetAddressHeadquarter("Heredia.json").Addresses.address)
                {
                    var name = ob.name;
                    var image = ob.image;
                    var latitude = ob.latitude;
                    var logitude = ob.longitude;
                    var visible = false;

                    if (image != "")
                    {
                        visible = true;
                    }

                    listAddresses.Add(new Address
                    {
                        name = name,
                        latitude = latitude,
                        longitude = logitude,
                        image = image,
                        visible = visible
                    }
                    );
                }
            }

            return listAddresses;
        }

        public List<ListClassroom> GetlistClassrooms(string sede)
        {
            var listClassrooms = new List<ListClassroom>();

            if (sede == "SP")
            {
                foreach (var ob in this.GetClassrooms("SanPedroClasrooms.json").classrooms.listClassrooms)
                {
                    // The building is written back onto the deserialized entry before the copy is
                    // made. An empty or null name throws here. For "S12" the building becomes "S"
                    // and is then expanded to "STEM", while "A12" keeps "A".
                    ob.building = ob.name.Substring(0, 1);

                    if(ob.building == "S")
                    {
                        ob.building = "STEM";
                    }


                    // E.g. name "S12", floor "2", number "12" yields "s12", "Piso: 2", "Aula: 12"
                    // and "Edificio: STEM".
                    listClassrooms.Add(new ListClassroom
                    {
                        name = ob.name.ToLower(),
                        floor = "Piso: " + ob.floor,
                        number = "Aula: " + ob.number,
                        building = "Edificio: " + ob.building, 
                    }
                    );
                }
            }
            else
            {
                // Same processing as the SP branch, reading the Heredia classroom file.
                foreach (var ob in this.GetClassrooms("HerediaClasrooms.json").classrooms.listClassrooms)
                {
                    ob.building = ob.name.Substring(0, 1);

                    if (ob.building == "S")
                    {
                        ob.building = "STEM";
                    }


                    listClassrooms.Add(new ListClassroom
                    {
                        name = ob.name.ToLower(),
                        floor = "Piso: " + ob.floor,
                        number = "Aula: " + ob.number,
                        building = "Edificio: " + ob.building,
                    }
                    );
                }
            }

            return listClassrooms;
        }

        /// <summary>
        /// The resource name is "MiroLia.Resources.JsonFiles.Campus." plus the file name. If it is
        /// missing, the stream is null and the StreamReader constructor throws.
        /// </summary>
        private WrpAddresses GetAddressHeadquarter(string fileName)
        {
            WrpAddresses addresses = new WrpAddresses();

            using (System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MiroLia.Resources.JsonFiles.Campus." + fileName))
            using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
            {
                addresses = Newtonsoft.Json.JsonConvert.DeserializeObject<WrpAddresses>(reader.ReadToEnd());
            }

            return addresses;
        }

        /// <summary>
        /// Loads like GetAddressHeadquarter but into WrpClassrooms; the initial empty wrapper is
        /// always replaced by the deserializer's result.
        /// </summary>
        private WrpClassrooms GetClassrooms(string fileName)
        {
            WrpClassrooms classrooms = new WrpClassrooms();

            using (System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MiroLia.Resources.JsonFiles.Campus." + fileName))
            using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
            {
                classrooms = Newtonsoft.Json.JsonConvert.DeserializeObject<WrpClassrooms>(reader.ReadToEnd());
            }

            return classrooms;
        }
    }
}
