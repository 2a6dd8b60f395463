#!/usr/bin/env bash
# Starts FenmeVel under mono-service as the README does, with the stand-in central server, and
# follows each round: folders, schedule, download, extraction over ODBC (bulk, encrypted), default
# request, request that is not XML, TestingMode; then BelroRex's exit code. Prints one line per
# check and "N passed, N failed".
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
bin=$root/005_FenmeVel/bin/Debug/net48
work=$(mktemp -d)
central=$work/central
passed=0; failed=0
check() { if eval "$2"; then passed=$((passed + 1)); echo "ok: $1"; else failed=$((failed + 1)); echo "FAILED: $1"; fi; }
wait_for() { for _ in $(seq 1 60); do eval "$1" && return 0; sleep 1; done; return 1; }
start_service() {
  ln -sf /usr/lib/mono/4.5/mono-service.exe "$bin/mono-service.exe"
  (cd "$bin" && MONO_IOMAP=all exec mono mono-service.exe -l:service.lock FenmeVel.exe) < /dev/null > "$work/service.out" 2>&1 &
  wait_for "[ -f $bin/service.lock ]"
}
# A session caught waiting for its upload (waitForUploadData Y) by the stop keeps mono-service alive
# after its lock is gone: its response then waits for the stopped watcher. That process is ended.
stop_service() {
  local pid; pid=$(cat "$bin/service.lock" 2> /dev/null) || return 0
  kill "$pid" 2> /dev/null; wait_for "[ ! -f $bin/service.lock ]"; rm -f "$bin/service.lock"
  sleep 1; kill -9 "$pid" 2> /dev/null
}
unzipped() { python3 -c 'import sys, zipfile; z = zipfile.ZipFile(sys.argv[1]); print(z.read(z.namelist()[0]).decode())' "$1"; }

stop_service
rm -rf "$bin"/{Request,Response,Upload,UploadTemp,Log,Serial,Activation}
mkdir -p "$central/inbox"
python3 "$root/stubs/central_server.py" --port 8085 --dir "$central" > "$work/central.log" 2>&1 &
server=$!
trap 'stop_service; kill $server 2> /dev/null; rm -rf "$work"' EXIT

conn='Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=agent;Uid=agent;Pwd=agent;'
cat > "$central/inbox/1001.xml" << XML
<ReportGen DealerID="1001" id="7" SaveToFileName="RO_1001" BulkUpload="true" Encrypt="true">
  <Request><ClientCode>C1</ClientCode><OutPutFileType>CSV</OutPutFileType><Delimeter>,</Delimeter><IncludeHeader>Y</IncludeHeader>
    <ConnectionString>$conn</ConnectionString><SQLStatement>SELECT ro_number, customer FROM repair_orders ORDER BY ro_number</SQLStatement></Request>
</ReportGen>
XML
cat > "$central/inbox/BI_1002.xml" << XML
<Appointment DealerID="1002" id="9" DMSType="DMS" Agent="A1" SaveToFileName="appt_1002">
  <SendKeyStroke winTitle="DMS-$$" key="C-1002" macroname=""/>
  <GetWindowText winTitle="DMS-$$" macroname="" output="customernum"/>
  <Operation type="INTEGER" method="Multiply" op1="6" op2="7" output="answer"/>
  <CloseWindow winTitle="DMS-$$"/>
</Appointment>
XML
echo "not xml" > "$central/inbox/1003.xml"
cat > "$central/inbox/3001.xml" << XML
<PartsGen DealerID="3001" id="21" SaveToFileName="parts_3001" Encrypt="false">
  <Request><OutPutFileType>XML</OutPutFileType><ConnectionString>$conn</ConnectionString><SQLStatement>SELECT ro_number FROM repair_orders</SQLStatement></Request>
  <Request><OutPutFileType>CSV</OutPutFileType><SaveToFileName>stock_3001</SaveToFileName><Delimeter>,</Delimeter><IncludeHeader>Y</IncludeHeader>
    <ConnectionString>$conn</ConnectionString><SQLStatement>SELECT customer FROM repair_orders</SQLStatement></Request>
</PartsGen>
XML

start_service
check "the service creates its folders beside the executable and the Automation folder" \
  'wait_for "[ -d $bin/Request ] && [ -d $bin/Upload ] && [ -d $bin/Response ] && [ -d $bin/Log ] && [ -d $bin/Serial ] && [ -d $bin/Activation ] && [ -d /IxveLia/SelroVex/Automation ]"'
sleep 6
check "without a dealer configuration nothing is downloaded" '! grep -q "GET /inbox" "$work/central.log"'
past="OffTimeFrom=\"$(date -d '-3 hour' +%H:%M)\" OffTimeTo=\"$(date -d '-2 hour' +%H:%M)\""
cat > "$bin/Serial/agent.xml" << XML
<PCAgentConfiguration BidirectionalPrefix="BI_" ExtractionPrefix="RG_">
  <Dealers DealerCode="1001" RgTimeFrom="00:00" RgTimeTo="23:59" BiTimeFrom="00:00" BiTimeTo="00:00" $past />
  <Dealers DealerCode="1002" RgTimeFrom="00:00" RgTimeTo="23:59" BiTimeFrom="00:00" BiTimeTo="23:59" $past />
  <Dealers DealerCode="1003" RgTimeFrom="00:00" RgTimeTo="23:59" BiTimeFrom="00:00" BiTimeTo="00:00" $past />
  <Dealers DealerCode="3001" RgTimeFrom="00:00" RgTimeTo="23:59" BiTimeFrom="00:00" BiTimeTo="00:00" $past />
  <Dealers DealerCode="1004" RgTimeFrom="00:00" RgTimeTo="23:59" BiTimeFrom="00:00" BiTimeTo="00:00" OffTimeFrom="00:00" OffTimeTo="23:59" />
</PCAgentConfiguration>
XML
check "the extraction dealer's request is downloaded" 'wait_for "[ -f $central/inbox/1001.xml.served ]"'
check "the bidirectional dealer is asked for under its prefix" 'wait_for "[ -f $central/inbox/BI_1002.xml.served ]"'
check "the dealer in its off window is never asked for" '! grep -q "dealerID=1004" "$work/central.log"'
check "the report is bulk-zipped, encrypted and posted" 'wait_for "[ -f $central/uploads/ZIP_RO_1001.zip ]" && grep -qx "encrypt=True" "$central/uploads/ZIP_RO_1001.zip.query" && ! unzipped "$central/uploads/ZIP_RO_1001.zip" | grep -q Ann'
check "the default request's response is posted with its values" 'wait_for "[ -f $central/uploads/ZIP_appt_1002.zip ]" && unzipped "$central/uploads/ZIP_appt_1002.zip" | grep -q "<success code=\"0\" value=\"SUCCESS\"/><dealercode>1002</dealercode><customernum>C-1002</customernum><answer>42</answer>"'
check "a request that is not XML gets an ErrorResponse posted" 'wait_for "[ -f $central/uploads/ZIP_.zip ]" && unzipped "$central/uploads/ZIP_.zip" | grep -q "<ErrorResponse><error code=\"1001\""'
check "both reports of a non-bulk extraction are posted, each by its own name" \
  'wait_for "[ -f $central/uploads/ZIP_parts_3001.1.zip ]" && grep -qx "innerZipFileName=parts_3001.xml" "$central/uploads/ZIP_parts_3001.zip.query" && unzipped "$central/uploads/ZIP_parts_3001.zip" | grep -q "<ro_number>" && grep -qx "innerZipFileName=stock_3001.csv" "$central/uploads/ZIP_parts_3001.1.zip.query" && unzipped "$central/uploads/ZIP_parts_3001.1.zip" | grep -q "^customer,"'
stop_service

# TestingMode, with the README's example configuration: the request is read from
# Request/<log>_Request.xml and nothing is downloaded.
cp "$root/005_FenmeVel/Serial.example.xml" "$bin/Serial/agent.xml"
cp "$bin/FenmeVel.exe.config" "$work/config"
sed -i 's|key="TestingMode" value="N"|key="TestingMode" value="Y"|' "$bin/FenmeVel.exe.config"
echo '<Appointment DealerID="1002" id="10" SaveToFileName="appt_test"><Operation type="STRING" method="Add" op1="a" op2="b" output="joined"/></Appointment>' > "$bin/Request/BI_1002_Request.xml"
echo '<Appointment DealerID="1001" id="11" SaveToFileName="appt_rg"/>' > "$bin/Request/RG_1001_Request.xml"
: > "$work/central.log"
start_service
check "TestingMode reads the request file instead of downloading" 'wait_for "[ -f $central/uploads/ZIP_appt_test.zip ]" && unzipped "$central/uploads/ZIP_appt_test.zip" | grep -q "<joined>ab</joined>" && ! grep -q "GET /inbox" "$work/central.log"'
stop_service
cp "$work/config" "$bin/FenmeVel.exe.config"

mono "$root/002_BelroRex/bin/Debug/net48/BelroRex.exe" > /dev/null 2>&1
check "BelroRex exits 1 when no service manager answers" '[ $? -eq 1 ]'

echo "service: $passed passed, $failed failed"
[ "$failed" -eq 0 ]
